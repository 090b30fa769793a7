/*
 * Keeps the last ten submitted lines in a ring buffer for recalling input. AddMessage stores each
 * line as ASCII at the advancing write slot and calls Reset, which points the read cursor at the
 * newest entry. PrevMessage walks toward older entries and NextMessage toward newer ones. Both
 * share the read position, the steps-taken count and the last slot returned, so alternating calls
 * neither skip nor repeat an entry. Recall stops at the oldest and newest entries rather than
 * wrapping.
 */
using System.Collections.Generic;

namespace PRIRORA.Telnet;

public class History
{
  private const int NumHistoryItems = 10;
  private readonly List<string> m_historyList;
  private int m_historyWritePosition;
  private int m_historyReadPosition;
  private int m_historyItemsRead;
  private int m_lastHistoryReadPosition;

  public History()
  {
    m_historyList = new List<string>(NumHistoryItems);
    m_historyWritePosition = -1;
    m_historyReadPosition = 0;
    m_historyItemsRead = 0;
    m_lastHistoryReadPosition = -1;
  }

  /// <summary>
  /// Reset the reading of messages
  /// </summary>
  public void Reset() {
    m_historyReadPosition = m_historyWritePosition;
    m_historyItemsRead = 0;
    m_lastHistoryReadPosition = -1;
  }

  /// <summary>
  /// Adds a new messages to the history
  /// </summary>
  public void AddMessage(byte[] data, int count)
  {
    if (count == 0)
    {
      return;
    }

    string msg = System.Text.Encoding.ASCII.GetString(data, 0, count);
    if(string.IsNullOrEmpty(msg))
    {
      return;
    }
    // While the list fills, the slot equals Count, so Add lands at that index; once ten exist, the
    // slot wraps from 9 to 0 and overwrites the oldest.
    m_historyWritePosition = ++m_historyWritePosition % NumHistoryItems;

    if(m_historyList.Count < NumHistoryItems)
    {
      m_historyList.Add(msg);
    }
    else
    {
      m_historyList[m_historyWritePosition] = msg;
    }
    Reset();
  }

  public byte[]? PrevMessage()
  {
    if(m_historyList.Count == 0)
    {
      return null;
    }
    
    string msg = m_historyList[m_historyReadPosition];

    // Equal after NextMessage, which leaves the read cursor on the entry it returned, so step back
    // first.
    if(m_historyReadPosition == m_lastHistoryReadPosition)
    {
      if(m_historyItemsRead < m_historyList.Count - 1)
      {
        m_historyReadPosition = (m_historyReadPosition-1)%m_historyList.Count;
        // A C# remainder keeps the sign, so (0-1)%3 is -1; adding Count maps it to 2.
        m_historyReadPosition = (m_historyReadPosition + m_historyList.Count)%m_historyList.Count;
        m_historyItemsRead++;
      }
      msg = m_historyList[m_historyReadPosition];
    }

    m_lastHistoryReadPosition = m_historyReadPosition;

    // Pre-moves to the next older entry; with a, b, c stored, calls return c, b, a, then a again.
    if(m_historyItemsRead < m_historyList.Count - 1)
    {
      m_historyReadPosition = (m_historyReadPosition - 1) % m_historyList.Count;
      m_historyReadPosition = (m_historyReadPosition + m_historyList.Count) % m_historyList.Count;
      m_historyItemsRead++;
    }
    return System.Text.Encoding.ASCII.GetBytes(msg);
  }

  public byte[]? NextMessage()
  {
    if (m_historyList.Count == 0)
    {
      return null;
    }
    
    if(m_historyReadPosition != m_lastHistoryReadPosition && m_lastHistoryReadPosition >= 0 && m_historyItemsRead > 0)
    {
      m_historyReadPosition = ++m_historyReadPosition%m_historyList.Count;
      m_historyItemsRead--;
    }

    if(m_historyItemsRead > 0)
    {
      m_historyReadPosition = ++m_historyReadPosition%m_historyList.Count;
      m_historyItemsRead--;
    }

    string msg = m_historyList[m_historyReadPosition];
    m_lastHistoryReadPosition = m_historyReadPosition;
    return System.Text.Encoding.ASCII.GetBytes(msg);
  }
}
