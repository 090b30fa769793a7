/*
 * Runs one side of a framed TCP connection over an already connected socket. A background thread
 * reads each message as an 8-byte header, whose bytes 4 to 7 give the body length, and then the
 * body; VerifyMsg checks it, and ProcessPayload passes it to the overridable HandleMessage.
 * Outgoing messages are framed by CommsUtils with a shared packet header and sent asynchronously,
 * and a connection request is answered by issuing a random authentication id that later data
 * messages must carry. An optional one-shot timer, re-armed every second, sends heartbeats and can
 * disconnect when the peer's heartbeats stop. Every ending goes through Disconnect, where only the
 * first call raises ConnectionClosing, closes the socket and raises ConnectionClosed; BeginReading
 * must follow construction, and Dispose stops the timer and waits for the reader.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using ProtoBuf;
using PRIRORA.LgxProperties;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;
using PRIRORA.UtilsLib.Hashing;

namespace PRIRORA.DrameTia
{
	public abstract class RemoteConnection : IDisposable
	{
		#region Lifetime Control

		/// <summary>
		/// Seconds passed to Socket.Close in CloseCommsSocket, giving queued outgoing data up to
		/// one second to go out before the socket closes.
		/// </summary>
		private const int SocketCloseTimeoutSeconds = 1;
		
		/// <summary>
		/// Takes an already connected socket; nothing is read until BeginReading is called.
		/// supportedFeatures may be null, and then no feature list is sent after a connection
		/// request.
		/// </summary>
		protected RemoteConnection( string instanceName, Socket connection, bool useHeartbeatTimer, bool timeOutIfWeDontReceiveHeartbeats, List<string> supportedFeatures = null )
		{
			m_useHeartbeatTimer = useHeartbeatTimer;
			m_timeOutIfWeDontReceiveHeartbeats = timeOutIfWeDontReceiveHeartbeats;
			// Timeouts are checked only inside the heartbeat timer callback, so this combination
			// is logged but still constructed, and such a connection then never times out.
			if( m_timeOutIfWeDontReceiveHeartbeats && !m_useHeartbeatTimer )
			{
				s_trace.TraceEvent( TraceEventType.Error, 0, InstanceName + " RemoteConnection: You must enable the heartbeat timer in order to time out on heartbeats." );
			}

			m_supportedFeatures = supportedFeatures;
			// Ids come from a static counter shared by all instances, so the lock keeps concurrent
			// constructors from taking the same id; the first instance gets 1.
			lock( s_instanceLock )
			{
				InstanceIdentifier = s_nextUnusedInstanceId;
				++s_nextUnusedInstanceId;
			}
			// For example an instanceName of "Client" with id 3 gives "Client[3]", which prefixes
			// the trace lines.
			InstanceName = $"{instanceName}[{InstanceIdentifier}]";

			// Built while m_authenticationId is still 0; the field is readonly, so SetAsAuthorised
			// later passes this same array to CommsUtils.UpdateMessagePacketHeader rather than
			// replacing it.
			m_messagePacketHeader = CommsUtils.CreateMessagePacketHeader( m_authenticationId );

			m_commsSocket = connection;
		}

		/// <summary>
		/// Reflects only the socket state, unlike Connected, which also turns false as soon as
		/// Disconnect has started.
		/// </summary>
		public bool HasEstablishedConnection => m_commsSocket?.Connected == true;

		public int InstanceIdentifier { get; }
		public event EventHandler<ConnectionCloserReasonEventArgs> ConnectionClosed;

		public event EventHandler<ConnectionCloserReasonEventArgs> ConnectionClosing;
		protected string InstanceName { get; }

		/// <summary>
		/// Serialized body of every heartbeat this side sends.
		/// </summary>
		readonly LgxProperty<string> m_heartbeatMsg = new LgxProperty<string>( "server heartbeat" );
		/// <summary>
		/// Held for a whole timer tick and taken by Dispose, so the timer is not disposed while a
		/// tick is running.
		/// </summary>
		object m_heartbeatTimerLock = new object();

		#endregion Lifetime Control


		#region Connections

		/// <summary>
		/// Checked by the receive loop before each header and each body, so a Disconnect from
		/// another thread stops reading after the current message.
		/// </summary>
		public bool Connected => !m_disconnecting && m_commsSocket != null && m_commsSocket.Connected;

		/// <summary>
		/// When true, SendHeartbeat sends nothing, while received heartbeats are still recorded and
		/// timeouts still checked.
		/// </summary>
		public bool StopHeartbeat { get; set; }

		protected byte[] GetMessagePacketHeader()
		{
			return m_messagePacketHeader;
		}

		/// <summary>
		/// Must be called once after construction. The last-received time is set first so the
		/// heartbeat timeout is measured from now rather than from zero; the timer is one-shot,
		/// first firing after HeartbeatTimerPulsePeriodMs, and its callback re-arms it.
		/// </summary>
		protected void BeginReading()
		{
			try
			{
				if( m_useHeartbeatTimer )
				{
					m_lastHeartbeatReceivedTicks = EnvironmentEx.TickCount64;
					m_heartbeatTimer = new System.Threading.Timer( RemoteConnectionHeartbeatTimer, null, HeartbeatTimerPulsePeriodMs, System.Threading.Timeout.Infinite );
				}

				s_trace.TraceEvent( TraceEventType.Information, 0, "{0}: BeginReading: Starting to receive across connection {1}", InstanceName, m_commsSocket.LocalEndPoint );

				// A background thread, so it does not keep the process alive on exit.
				m_receiveThread = new Thread( ReceiveThread ) { IsBackground = true, Name = InstanceName + " RX Thread" };
				ThreadManager.Add( m_receiveThread );
				// Set before Start so Dispose, which polls this flag, cannot see false in the gap
				// before the thread begins.
				m_receiveThreadRunning = true;
				m_receiveThread.Start();
			}
			catch( Exception e )
			{
				s_trace.TraceEvent( TraceEventType.Error, 0, $"{InstanceName}: BeginReading: Failed with exception: {e}" );
				// Asks the peer to disconnect too; the exception is rethrown only when the process
				// is set to terminate on unhandled exceptions.
				Disconnect( "BeginReading: Failed with exception " + e.Message, ConnectionCloseReason.WeFailedToReadFromConnectionWhenOpening, true );
				if( ProcessUtil.UnhandledExceptionsTerminateProcess )
				{
					throw;
				}
			}
		}

		/// <summary>
		/// Blocking read loop run on m_receiveThread, one message per pass. Every error path calls
		/// Disconnect, which sets m_disconnecting and so makes Connected false and ends the loop.
		/// </summary>
		void ReceiveThread()
		{
			ThreadManager.Add();

			try
			{
				while( Connected && !LifetimeManagement.ApplicationHasBegunShuttingDown )
				{
					// Read the header
					byte[] msgHeader = new byte[8];
					int receivedBytes;
					SocketError socketError;
					// A single Receive call for the 8-byte header; any count other than 8,
					// including 0 when the peer closes its side, is handled below as a disconnect.
					receivedBytes = m_commsSocket.Receive( msgHeader, 0, 8, SocketFlags.None, out socketError );
					if( socketError != SocketError.Success )
					{
						s_trace.TraceEvent( TraceEventType.Warning, 0, $"{InstanceName}: ReceiveThread: Reading header got SocketError \"{socketError}\" whilst reading data from connection" );
						Disconnect( $"ReceiveThread: Error reading from socket \"{socketError}\"", ConnectionCloseReason.WeFailedToReadFromConnection, true );
					}
					else if( receivedBytes == 8 )
					{
						// The length counts only the bytes after the header; for example a value
						// of 40 means 40 more bytes follow.
						uint msgSize = IntegerBufferCopy.CopyUInt32FromByteArray( msgHeader, 4 );
						// And the rest...
						if( Connected && !LifetimeManagement.ApplicationHasBegunShuttingDown )
						{
							// Returns header plus body in one buffer, so VerifyMsg reads its
							// fields from offset 0.
							byte[] msg = ReceiveMessageBody( msgHeader, msgSize, out int msgBytesReceived, out socketError );
							if( socketError != SocketError.Success )
							{
								s_trace.TraceEvent( TraceEventType.Warning, 0, $"{InstanceName}: ReceiveThread: Reading message body got SocketError \"{socketError}\" whilst reading data from connection" );
								Disconnect( $"ReadMessageBodyCallback: Error reading from socket \"{socketError}\"", ConnectionCloseReason.WeFailedToReadFromConnection, true );
							}
							else if( msgBytesReceived == msgSize )
							{
								// A message that fails verification is dropped here without ending
								// the connection; VerifyMsg does its own logging.
								if( VerifyMsg( msg, out byte[] payload, out uint payloadSize ) )
								{
									try
									{
										// A handler exception is logged and the loop goes on to
										// the next message, unless the process is set to
										// terminate.
										ProcessPayload( payload, payloadSize );
									}
									catch( Exception e )
									{
										s_trace.TraceEvent( TraceEventType.Error, 0, $"{InstanceName}: ReceiveThread: Encountered an exception processing payload: {e}" );
										if( ProcessUtil.UnhandledExceptionsTerminateProcess )
										{
											throw;
										}
									}
								}
							}
							else
							{
								s_trace.TraceEvent( TraceEventType.Warning, 0, $"{InstanceName}: ReceiveThread: Received {msgBytesReceived} bytes expected {msgSize} whilst reading message from connection {m_commsSocket.LocalEndPoint}" );
								// A short body, as when the peer closes mid-message, ends the
								// connection without sending a disconnect request.
								Disconnect( "ReceiveThread: Client has disconnected", ConnectionCloseReason.WeFailedToReadFromConnection, false );
							}
						}
					}
					else
					{
						s_trace.TraceEvent( TraceEventType.Warning, 0, $"{InstanceName}: ReceiveThread: Received {receivedBytes} bytes whilst reading header from connection {m_commsSocket.LocalEndPoint}" );
						Disconnect( "ReceiveThread: Client has disconnected", ConnectionCloseReason.WeFailedToReadFromConnection, false );
					}
				}

				// Reached when the loop ends normally; if a Disconnect already ran, this call only
				// logs. The close reason tells application shutdown apart from any other stop.
				Disconnect( "ReceiveThread: Receive thread finishing...", LifetimeManagement.ApplicationHasBegunShuttingDown ? ConnectionCloseReason.WeAreShuttingDown : ConnectionCloseReason.WeHaveStoppedOurReceiveThread, true );
			}
			catch( Exception e )
			{
				s_trace.TraceEvent( TraceEventType.Warning, 0, $"{InstanceName}: ReceiveThread: Failed with exception: {e}" );
				// Any exception, such as ObjectDisposedException from a socket closed by another
				// thread, ends the connection.
				Disconnect( "ReceiveThread: Failed with exception " + e.Message, ConnectionCloseReason.WeFailedToReadFromConnection, true );
			}
			finally
			{
				// Cleared on every exit path so the wait loop in Dispose can finish early.
				m_receiveThreadRunning = false;
			}
		}

		/// <summary>
		/// Reads exactly msgSize bytes after the header, looping because one Receive may return
		/// fewer than asked. socketError reports the first failing call, and msgBytesReceived tells
		/// the caller how far it got.
		/// </summary>
		private byte[] ReceiveMessageBody( byte[] msgHeader, uint msgSize, out int msgBytesReceived, out SocketError socketError )
		{
			msgBytesReceived = 0;
			socketError = SocketError.Success;
			// A size that would overflow an int buffer is refused at once: the header alone is
			// returned with 0 bytes received, which the caller treats as a short read and
			// disconnects.
			if( msgSize > (uint)( int.MaxValue - msgHeader.Length ) )
			{
				return msgHeader;
			}

			// The chunk is the smaller of the body size and the socket's receive buffer size, and
			// at least 1 byte; for example a 100000-byte body with a 65536-byte receive buffer is
			// read in 65536-byte chunks.
			byte[] chunk = new byte[Math.Max( 1, Math.Min( (int)msgSize, m_commsSocket.ReceiveBufferSize ) )];
			using( var received = new MemoryStream() )
			{
				received.Write( msgHeader, 0, msgHeader.Length );
				while( msgBytesReceived < msgSize )
				{
					// Never asks for more than what remains, so bytes of the next message are not
					// consumed; in the example above the second call asks for 34464 bytes.
					int count = m_commsSocket.Receive( chunk, 0, Math.Min( chunk.Length, (int)msgSize - msgBytesReceived ), SocketFlags.None, out socketError );
					// A zero count means the peer closed; the loop stops with msgBytesReceived
					// below msgSize.
					if( socketError != SocketError.Success || count <= 0 )
					{
						break;
					}
					received.Write( chunk, 0, count );
					msgBytesReceived += count;
				}
				return received.ToArray();
			}
		}

		/// <summary>
		/// Parses fixed fields from the full buffer, header included: id at 0, block size at 4,
		/// start datum at 8, major and minor version at 12 and 14, auth token at 16 and data size
		/// at 20. On success payload holds the data block, which starts with the 4-byte message
		/// type, and payloadSize its length; any failure returns false.
		/// </summary>
		protected bool VerifyMsg( byte[] msgBuffer, out byte[] payload, out uint payloadSize )
		{
			int ii = 0;
			payload = null;
			payloadSize = 0;

			uint juceMsgHeaderId = IntegerBufferCopy.CopyUInt32FromByteArray( msgBuffer, ii );
			ii += sizeof( uint );

			const uint jucePacketId = 5356783;
			// Any other value in the first four bytes falls through to the asserts at the end.
			if( juceMsgHeaderId == jucePacketId )
			{
				uint juceMessageBlockSize = IntegerBufferCopy.CopyUInt32FromByteArray( msgBuffer, ii );
				ii += sizeof( uint );

				// Read with BitConverter, which uses the machine's byte order.
				uint juceMessageStartDatum = BitConverter.ToUInt32( msgBuffer, ii );
				ii += sizeof( uint );

				ushort juceProtocolVersionMaj = IntegerBufferCopy.CopyUInt16FromByteArray( msgBuffer, ii );
				ii += sizeof( ushort );

				ushort juceProtocolVersionMin = IntegerBufferCopy.CopyUInt16FromByteArray( msgBuffer, ii );
				ii += sizeof( ushort );

				const ushort juceProtocolVersionMajor = 1;
				const ushort juceProtocolVersionMinor = 0;

				// Only version 1.0 is accepted; any other pair is logged and the message dropped.
				if( juceProtocolVersionMaj != juceProtocolVersionMajor || juceProtocolVersionMin != juceProtocolVersionMinor )
				{
					s_trace.TraceEvent( TraceEventType.Error, 0, $"{InstanceName}: VerifyMsg: Received incompatible packet version number - expected [{juceProtocolVersionMajor},{juceProtocolVersionMinor}], received [{juceProtocolVersionMaj},{juceProtocolVersionMin}]" );
					return false;
				}

				uint authToken = IntegerBufferCopy.CopyUInt32FromByteArray( msgBuffer, ii );
				ii += sizeof( uint );

				uint juceDataBlockSizeMinusHeader = IntegerBufferCopy.CopyUInt32FromByteArray( msgBuffer, ii );
				ii += sizeof( uint );

				payloadSize = juceDataBlockSizeMinusHeader;

				// Both size fields must agree and leave room for the 4-byte type. For example a
				// start datum of 16 and a block size of 116 require a data size of 100, and the
				// data is then copied from offset 16 + 8 = 24.
				if( payloadSize == juceMessageBlockSize - juceMessageStartDatum &&
					payloadSize >= sizeof( uint ) )
				{
					payload = new byte[payloadSize];
					Buffer.BlockCopy( msgBuffer, (int)juceMessageStartDatum + sizeof( uint ) + sizeof( uint ), payload, 0, (int)payloadSize );

					uint payloadType = IntegerBufferCopy.CopyUInt32FromByteArray( payload, 0 );
					EMessageEventType messageType = (EMessageEventType)payloadType;

					// Decides per type whether the auth token must match; discovery and server
					// config types are refused as unexpected.
					switch( messageType )
					{
						case EMessageEventType.EMET_Discovery:
						case EMessageEventType.EMET_ServerConfigMessage:
							{
								PriroraAssert.Assert( false, InstanceName + ": Received unexpected datastream payload" );
							}
							return false;
						case EMessageEventType.EMET_Disconnect:
							{
								// Before authorisation m_authenticationId is 0, so until then a
								// disconnect is accepted only with a token of 0, and afterwards
								// only with the issued id.
								return ( authToken == m_authenticationId );
							}
						case EMessageEventType.EMET_ClientCapabilities:
						case EMessageEventType.EMET_ClientConnectionRequest:
						case EMessageEventType.EMET_ClientCredentials:
						case EMessageEventType.EMET_ClientHeartbeat:
							// Handshake and heartbeat messages are accepted without checking the
							// token, as they can arrive before SetAsAuthorised has issued an id.
							return true;
						case EMessageEventType.EMET_ValueUpdate:
						case EMessageEventType.EMET_ValueArgsUpdate:
						case EMessageEventType.EMET_PrepareArgsUpdate:
						case EMessageEventType.EMET_CallInvokeFor:
						case EMessageEventType.EMET_DataStream:
						case EMessageEventType.EMET_RegisterForNotifications:
						case EMessageEventType.EMET_RegisterForUDPNotifications:
						case EMessageEventType.EMET_UnregisterForNotifications:
						case EMessageEventType.EMET_RegisterForPluginEventArg:
							// Data messages need the issued id; while the id is still 0 they are
							// refused even if the token is 0 as well.
							if( ( authToken == m_authenticationId ) && ( m_authenticationId != 0 ) )
							{
								return true;
							}
							PriroraAssert.Assert( false, InstanceName + ": Received an auth token that does not match the expected one" );
							return false;
						default:
							PriroraAssert.Assert( false, InstanceName + ": Unhandled payload type!" );
							// An unknown type breaks out to the final assert and returns false.
							break;
					}
				}
				else
				{
					s_trace.TraceEvent( TraceEventType.Error, 0, InstanceName + ": VerifyMsg: Remaining data buffer size does not match expected payload size" );
				}
			}
			else
			{
				PriroraAssert.Assert( false, InstanceName + ": Missing or incorrect juce header content!" );
			}

			PriroraAssert.Assert( false, InstanceName + ": Not expecting anyone to get here, but if it happens lets catch it and find out why" );
			return false;
		}

		/// <summary>
		/// Splits a verified payload into its 4-byte type, 8-byte hash id and protobuf body, then
		/// dispatches them to HandleMessage. The stream is disposed after the handler returns, so a
		/// handler must not keep it.
		/// </summary>
		void ProcessPayload( byte[] payload, uint payloadSize )
		{
			if( payloadSize >= 4 )
			{
				int idx = 0;
				uint payloadType = IntegerBufferCopy.CopyUInt32FromByteArray( payload, 0 );
				idx += sizeof( uint );

				GetHashIdAndPayloadFromMessage( payload, payloadSize, idx, out long hashId, out MemoryStream protobufData );

				try
				{
					HandleMessage( (EMessageEventType)payloadType, hashId, protobufData );
				}
				catch( Exception e )
				{
					s_trace.TraceEvent( TraceEventType.Error, 0, $"{InstanceName}: ProcessPayload: Encountered and exception handling message of type {(EMessageEventType)payloadType}: {e}" );
					if( ProcessUtil.UnhandledExceptionsTerminateProcess )
					{
						throw;
					}
				}

				// Reached after a logged handler exception too, but skipped when that exception is
				// rethrown.
				protobufData?.Dispose();
			}
			else
			{
				s_trace.TraceEvent( TraceEventType.Error, 0, InstanceName + ": ProcessPayload: Not enough data in payload to process - possible loss of data" );
			}
		}

		/// <summary>
		/// Virtual so subclasses can handle further types; any type not listed here is logged as
		/// unhandled.
		/// </summary>
		protected virtual void HandleMessage( EMessageEventType messageType, long hashId, MemoryStream protobufData )
		{
			switch( messageType )
			{
				case EMessageEventType.EMET_ClientConnectionRequest:
					ProcessConnectionRequest();
					break;
				case EMessageEventType.EMET_ClientCredentials:
					ProcessClientCredentials();
					break;
				case EMessageEventType.EMET_ClientHeartbeat:
					{
						// Gap since the previous heartbeat, or since BeginReading for the first
						// one.
						ulong tmpHeartbeatReceivedTicks = EnvironmentEx.TickCount64 - m_lastHeartbeatReceivedTicks;
						if( s_trace.Switch.ShouldTrace( TraceEventType.Verbose ) )
						{
							s_trace.TraceEvent( TraceEventType.Verbose, 0, $"{InstanceName}: Got heartbeat after {tmpHeartbeatReceivedTicks}ms." );
						}

						// The first heartbeat only creates the statistics object, and gaps are
						// recorded from the second onwards; this is why HeartbeatData.ToString
						// adds one to its count.
						m_receivedHeartbeatData?.SetMinMax( tmpHeartbeatReceivedTicks );

						if( m_receivedHeartbeatData == null )
						{
							m_receivedHeartbeatData = new HeartbeatData();
						}

						// Resets the clock that RemoteConnectionHeartbeatTimer compares against
						// the timeout.
						m_lastHeartbeatReceivedTicks = EnvironmentEx.TickCount64;

						// This is where we kick off the heartbeat response if we're not using the timer
						if( !m_useHeartbeatTimer )
						{
							// Without the timer this side only answers heartbeats, one reply per
							// heartbeat received.
							SendHeartbeat();
						}
					}
					break;
				case EMessageEventType.EMET_Disconnect:
					ProcessDisconnect( protobufData );
					break;
				case EMessageEventType.EMET_Discovery:
				case EMessageEventType.EMET_ServerConfigMessage:
					// Accepted and ignored.
					break;
				default:
					s_trace.TraceEvent( TraceEventType.Error, 0, $"{InstanceName}: HandleMessage: Unhandled message {messageType}" );
					break;
			}
		}

		/// <summary>
		/// Handles a disconnect message from the peer. The body is an LgxProperty&lt;int&gt;
		/// holding an EClientDisconnectReason; an undefined number or a failed deserialization
		/// falls back to ECDR_Unknown, and no disconnect request is sent back because the peer
		/// asked for the disconnect.
		/// </summary>
		void ProcessDisconnect( MemoryStream protoBufData )
		{
			EClientDisconnectReason clientDisconnectReason = EClientDisconnectReason.ECDR_Unknown;
			try
			{
				LgxProperty<int> disconnectMessage = Serializer.Deserialize<LgxProperty<int>>( protoBufData );
				int asInt = (int)disconnectMessage.GetValue();
				// Needed because casting any int to an enum succeeds even when no member has that
				// value.
				if( Enum.IsDefined( typeof( EClientDisconnectReason ), asInt ) )
				{
					clientDisconnectReason = (EClientDisconnectReason)disconnectMessage.GetValue();
				}
				else
				{
					s_trace.TraceEvent( TraceEventType.Error, 0, $"ProcessDisconnect: Disconnect reason was out of range: {disconnectMessage}" );
				}
			}
			catch( Exception e )
			{
				s_trace.TraceEvent( TraceEventType.Error, 0, $"ProcessDisconnect: Failed to get disconnect reason with exception: {e}" );
				clientDisconnectReason = EClientDisconnectReason.ECDR_Unknown;
			}
			Disconnect( $"Asked to disconnect by client because {clientDisconnectReason}", EClientDisconnectReasonHelper.ToConnectionCloseReason( clientDisconnectReason ), false );
		}

		/// <summary>
		/// Sends one heartbeat and records the gap since the previous one; called from the timer
		/// tick, or from HandleMessage when there is no timer.
		/// </summary>
		void SendHeartbeat()
		{
			if( !StopHeartbeat )
			{
				SendNewMessage( EMessageEventType.EMET_ClientHeartbeat, s_systemMessageHash, m_heartbeatMsg );

				// The first call measures from 0, and that gap is not recorded because the
				// statistics object only exists from the second call.
				ulong tmpHeartbeatTicks = EnvironmentEx.TickCount64 - m_lastHeartbeatSentTicks;

				m_sentHeartbeatData?.SetMinMax( tmpHeartbeatTicks );
				if( m_sentHeartbeatData == null )
				{
					m_sentHeartbeatData = new HeartbeatData();
				}
				m_lastHeartbeatSentTicks = EnvironmentEx.TickCount64;
			}
		}

		/// <summary>
		/// Reads an 8-byte hash id at startingOffsetIntoMessage and copies everything after it into
		/// a new MemoryStream. For example a 30-byte payload with offset 4 gives a hash id from
		/// bytes 4 to 11 and an 18-byte stream from byte 12; payloadSize must be at least the
		/// offset plus 8.
		/// </summary>
		protected static void GetHashIdAndPayloadFromMessage( byte[] payload, uint payloadSize, int startingOffsetIntoMessage, out long hashId, out MemoryStream protobufData )
		{
			hashId = IntegerBufferCopy.CopyInt64FromByteArray( payload, startingOffsetIntoMessage );
			startingOffsetIntoMessage += sizeof( long );

			uint pbAmount = payloadSize - (uint)startingOffsetIntoMessage;
			byte[] pbuf = new byte[payloadSize - startingOffsetIntoMessage];
			Array.Copy( payload, startingOffsetIntoMessage, pbuf, 0, pbAmount );

			protobufData = new MemoryStream( pbuf );
		}

		/// <summary>
		/// Answers with a login response whose value is 0; the message body is not passed in.
		/// </summary>
		void ProcessClientCredentials()
		{
			int loginResponse = 0;

			var logonResponseMessage = new LgxProperty<int>();
			logonResponseMessage.SetValue( loginResponse );

			SendNewMessage( EMessageEventType.EMET_LoginAttemptResponse, s_systemMessageHash, logonResponseMessage );
		}

		/// <summary>
		/// Runs the handshake in order: a login response, the feature list when one was given, then
		/// SetAsAuthorised, which issues the id and sends EMET_Authorised. On a second request
		/// SetAsAuthorised only logs an error, but the responses above are still sent again.
		/// </summary>
		void ProcessConnectionRequest()
		{
			int loginResponse = 0;

			var logonResponseMessage = new LgxProperty<int>();
			logonResponseMessage.SetValue( loginResponse );

			SendNewMessage( EMessageEventType.EMET_LoginAttemptResponse, s_systemMessageHash, logonResponseMessage );

			if( m_supportedFeatures != null )
			{
				var logonFeaturesRequest = new LgxPropertyStringArray();
				logonFeaturesRequest.SetValue( m_supportedFeatures.ToArray(), extendArray: true );
				SendNewMessage( EMessageEventType.EMET_SupportedFeatures, s_systemMessageHash, logonFeaturesRequest );
			}

			// Quick hack
			SetAsAuthorised();
		}

		/// <summary>
		/// Starts an asynchronous send and returns true once it is queued, not once the bytes have
		/// left; completion and errors are handled in SendCallback. Returns false when there is no
		/// connected socket.
		/// </summary>
		bool Send( byte[] byteData )
		{
			// Calling BeginSend() to send data
			bool sent = false;
			try
			{
				// Copied to a local so a concurrent Dispose that nulls the field cannot change the
				// socket between the check and BeginSend.
				Socket handler = m_commsSocket;
				if( handler != null && handler.Connected )
				{
					// The socket is passed as state so SendCallback completes the send on the same
					// socket.
					handler.BeginSend( byteData, 0, byteData.Length, SocketFlags.None, SendCallback, handler );
					sent = true;
				}
			}
			catch( Exception e )
			{
				s_trace.TraceEvent( TraceEventType.Warning, 0, $"{InstanceName}: Send: Encountered an exception: " + e.Message );
				Disconnect( "Send: Encountered an exception " + e.Message, ConnectionCloseReason.WeFailedToSendToConnection, false );
			}
			return sent;
		}

		/// <summary>
		/// Runs on a thread-pool thread; a failed EndSend disconnects without sending a disconnect
		/// request.
		/// </summary>
		void SendCallback( IAsyncResult ar )
		{
			try
			{
				// Retrieve the socket from the state object.
				Socket handler = (Socket)ar.AsyncState;

				// Complete sending the data to the remote device.
				handler.EndSend( ar );
			}
			catch( Exception e )
			{
				s_trace.TraceEvent( TraceEventType.Warning, 0, $"{InstanceName}: SendCallback: Encountered an exception: " + e.Message );
				Disconnect( "SendCallback: Encountered an exception " + e.Message, ConnectionCloseReason.WeFailedToSendToConnection, false );
			}
		}

		/// <summary>
		/// Serializes the property and sends it; the bool from the byte overload is discarded.
		/// </summary>
		public void SendNewMessage( EMessageEventType messageType, long whereTo, BaseLgxProperty payloadData )
		{
			SendNewMessage( messageType, whereTo, payloadData.SerializeThis() );
		}

		/// <summary>
		/// Nothing is sent once Disconnect has started; the result is false then, and also when
		/// Send cannot queue the message.
		/// </summary>
		public bool SendNewMessage( EMessageEventType messageType, long whereTo, byte[] valueBytes )
		{
			bool sent = false;
			if( !m_disconnecting )
			{
				byte[] msg = CommsUtils.CreateMessagePacket( messageType, whereTo, m_messagePacketHeader, valueBytes );
				sent = Send( msg );
			}

			return sent;
		}

		/// <summary>
		/// Issues a cryptographically random id, masked to 31 bits so it stays non-negative when
		/// sent as an int; for example bytes giving 0xFFFFFFFF become 0x7FFFFFFF. It then tells the
		/// peer and calls OnAuthorised.
		/// </summary>
		void SetAsAuthorised()
		{
			if( m_authenticationId == 0 )
			{
				using( var rng = RandomNumberGenerator.Create() )
				{
					byte[] idBytes = new byte[sizeof( uint )];
					rng.GetBytes( idBytes );
					m_authenticationId = BitConverter.ToUInt32( idBytes, 0 ) & int.MaxValue;
				}
				// Comes before the message below is framed, so EMET_Authorised and every later
				// message already carry the new id.
				CommsUtils.UpdateMessagePacketHeader( m_messagePacketHeader, m_authenticationId );
				var logonResponseMessage = new LgxProperty<int>();
				logonResponseMessage.SetValue( (int)m_authenticationId, true );
				SendNewMessage( EMessageEventType.EMET_Authorised, s_systemMessageHash, logonResponseMessage );
				OnAuthorised();
				s_trace.TraceEvent( TraceEventType.Information, 0, $"{InstanceName}: Sent authorisation response" );
			}
			else
			{
				s_trace.TraceEvent( TraceEventType.Error, 0, InstanceName + ": SetAsAuthorised: Already authorised!" );
			}
		}

		/// <summary>
		/// Called from SetAsAuthorised right after the authorisation message is queued.
		/// </summary>
		protected abstract void OnAuthorised();

		/// <summary>
		/// Order is ConnectionClosing, then an optional disconnect message, then the socket close,
		/// then ConnectionClosed. Callers pass false for sendDisconnectRequest where the peer has
		/// gone or asked for the disconnect itself.
		/// </summary>
		public void Disconnect( string reason, ConnectionCloseReason closeReason, bool sendDisconnectRequest )
		{
			// The receive thread, the heartbeat timer and the owner can all disconnect at once;
			// only the first call closes the connection.
			bool alreadyDisconnecting;
			lock( m_disconnectLock )
			{
				alreadyDisconnecting = m_disconnecting;
				m_disconnecting = true;
			}
			if( !alreadyDisconnecting )
			{
				s_trace.TraceEvent( TraceEventType.Information, 0, $"{InstanceName}: Disconnect: Called because \"{reason}\" close reason [{closeReason}]" );
				s_trace.TraceEvent( TraceEventType.Information, 0, $"{InstanceName}: Disconnect: Last Heartbeat Arrived: {EnvironmentEx.TickCount64 - m_lastHeartbeatReceivedTicks}ms ago. Heartbeat Gap Data: {( m_receivedHeartbeatData != null ? m_receivedHeartbeatData.ToString() : "No heartbeats received." )}" );
				s_trace.TraceEvent( TraceEventType.Information, 0, $"{InstanceName}: Disconnect: Last Heartbeat Sent: {EnvironmentEx.TickCount64 - m_lastHeartbeatSentTicks}ms ago. (Stop Heartbeat: {StopHeartbeat}) Heartbeat Gap Data: {( m_sentHeartbeatData != null ? m_sentHeartbeatData.ToString() : "No heartbeats sent." )}" );

				OnConnectionClosing( new ConnectionCloserReasonEventArgs( closeReason ) );

				if( sendDisconnectRequest )
				{
					try
					{
						if( m_commsSocket?.Connected == true )
						{
							var disconnectMessage = new LgxProperty<string>();
							disconnectMessage.SetValue( reason, true );
							// Calls Send directly because m_disconnecting is already set and
							// SendNewMessage would refuse. The 50 ms sleep gives the asynchronous
							// send time to go out before CloseCommsSocket.
							Send( CommsUtils.CreateMessagePacket( EMessageEventType.EMET_Disconnect, s_systemMessageHash, m_messagePacketHeader, disconnectMessage.SerializeThis() ) );
							Thread.Sleep( 50 );
						}
					}
					catch( Exception e )
					{
						s_trace.TraceEvent( TraceEventType.Warning, 0, InstanceName + ": Disconnect failed to send disconnect message to client because \"" + e.Message + "\"" );
					}
				}

				// The socket is closed here but not disposed; Dispose does that.
				CloseCommsSocket();

				OnConnectionClosed( new ConnectionCloserReasonEventArgs( closeReason ) );
			}
			else
			{
				s_trace.TraceEvent( TraceEventType.Information, 0, InstanceName + ": Disconnect: Called because \"" + reason + "\" but already disconnecting..." );
			}
		}

		/// <summary>
		/// Address of this side's end of the socket; throws once Dispose has nulled the socket.
		/// </summary>
		protected IPAddress GetIpAddress()
		{
			return ( ( (IPEndPoint)m_commsSocket.LocalEndPoint ).Address );
		}

		#endregion Connections
		/// <summary>
		/// One timer tick: checks for a timeout, sends a heartbeat, then re-arms the one-shot
		/// timer. It stops re-arming once disconnecting or disposed, so ticks end with the
		/// connection.
		/// </summary>
		void RemoteConnectionHeartbeatTimer( object obj )
		{
			lock(m_heartbeatTimerLock)
			{
				try
				{
					ThreadManager.AddAndSetDebugName( nameof( RemoteConnectionHeartbeatTimer ) );

					if( m_timeOutIfWeDontReceiveHeartbeats )
					{
						// Allows 120 s without a heartbeat before the peer is authorised and 30 s
						// after; for example, 31 s of silence after authorisation disconnects.
						ulong receivedHeartbeatPeriodMs = m_authenticationId == 0 ? InitialHeartbeatTimeoutPeriodMs : HeartbeatTimeoutPeriodMs;
						if( EnvironmentEx.TickCount64 - m_lastHeartbeatReceivedTicks > receivedHeartbeatPeriodMs )
						{
							Disconnect( "RemoteConnectionHeartbeatTimer: Timed our on client.", ConnectionCloseReason.WeTimedOutOnClientHeartbeat, true );
						}
					}

					// Re-checked because the timeout above may just have disconnected.
					if( !m_disconnecting )
					{
						SendHeartbeat();

						if( !m_disconnecting && !m_disposed )
						{
							// A one-shot re-arm rather than a periodic timer, so ticks do not
							// overlap even when one runs longer than a second.
							m_heartbeatTimer?.Change( HeartbeatTimerPulsePeriodMs, Timeout.Infinite );
						}
					}
				}
				catch( Exception e )
				{
					s_trace.TraceEvent( TraceEventType.Error, 0, $"{InstanceName}: RemoteConnectionHeartbeatTimer: Failed with {e}" );
					if( ProcessUtil.UnhandledExceptionsTerminateProcess )
					{
						throw;
					}
				}
				finally
				{
					ThreadManager.ClearDebugName();
				}
			}
		}

		/// <summary>
		/// Raised before the socket closes; subscriber exceptions are logged and rethrown only when
		/// the process is set to terminate.
		/// </summary>
		protected virtual void OnConnectionClosing( ConnectionCloserReasonEventArgs closeReason )
		{
			try
			{
				ConnectionClosing?.Invoke( this, closeReason );
			}
			catch( Exception e )
			{
				s_trace.TraceEvent( TraceEventType.Error, 0, $"{InstanceName}: OnConnectionClosing: Encountered exception: {e}" );
				if( ProcessUtil.UnhandledExceptionsTerminateProcess )
				{
					throw;
				}
			}
		}

		/// <summary>
		/// Raised after the socket is closed, with the same exception handling as
		/// OnConnectionClosing.
		/// </summary>
		protected virtual void OnConnectionClosed( ConnectionCloserReasonEventArgs closeReason )
		{
			try
			{
				ConnectionClosed?.Invoke( this, closeReason );
			}
			catch( Exception e )
			{
				s_trace.TraceEvent( TraceEventType.Error, 0, $"{InstanceName}: OnConnectionClosed: Encountered exception: {e}" );
				if( ProcessUtil.UnhandledExceptionsTerminateProcess )
				{
					throw;
				}
			}
		}

		/// <summary>
		/// Running min, max and total of the gaps between heartbeats. m_count counts gaps, which is
		/// one less than the number of heartbeats seen.
		/// </summary>
		class HeartbeatData
		{
			public void SetMinMax( ulong value )
			{
				if( value < m_min )
				{
					m_min = value;
				}
				if( value > m_max )
				{
					m_max = value;
				}

				m_tot += value;

				++m_count;
			}

			public override string ToString()
			{
				if( m_count == 0 )
				{
					return "No heartbeat data recorded, only one heartbeat sent or received.";
				}
				// For gaps of 900 and 1100 ms this prints Min:900ms Ave:1000ms Max:1100ms Count:3;
				// the average uses integer division.
				return $"Min:{m_min}ms Ave:{m_tot / m_count}ms Max:{m_max}ms Count:{m_count + 1}";
			}

			/// <summary>
			/// Starts at the largest value so the first recorded gap becomes the minimum.
			/// </summary>
			private ulong m_min = ulong.MaxValue;
			private ulong m_max;
			private ulong m_tot;
			private ulong m_count;
		}

		/// <summary>
		/// Writes the connection state to the console, one line per item, each prefixed by
		/// preamble; virtual so subclasses can add lines.
		/// </summary>
		public virtual void Show( string preamble )
		{
			Console.WriteLine( $"{preamble}Instance Identifier: {InstanceIdentifier}" );
			Console.WriteLine( $"{preamble}Established Connection: {HasEstablishedConnection}" );
			Console.WriteLine( $"{preamble}Receive Thread Running: {m_receiveThreadRunning}" );
			Console.WriteLine( $"{preamble}Connection (Server) Address And Port: {m_commsSocket?.LocalEndPoint}" );
			Console.WriteLine( $"{preamble}Remote (Client) Address And Port: {m_commsSocket?.RemoteEndPoint}" );
			Console.WriteLine( $"{preamble}Authentication ID: {m_authenticationId}" );
			Console.WriteLine( $"{preamble}Disconnecting: {m_disconnecting}" );
			if( m_supportedFeatures != null )
			{
				Console.WriteLine( preamble + "Supported Features: [" + m_supportedFeatures.AsString() + "]" );
			}
			Console.WriteLine( $"{preamble}Disposed: {m_disposed}" );
			Console.WriteLine( $"{preamble}Use Heartbeat Timer: {m_useHeartbeatTimer}" );
			Console.WriteLine( $"{preamble}Timeout If We Don't Receive Heartbeats: {m_timeOutIfWeDontReceiveHeartbeats}" );
			Console.WriteLine( $"{preamble}Last Heartbeat Arrived: {EnvironmentEx.TickCount64 - m_lastHeartbeatReceivedTicks}ms ago. Heartbeat Gap Data: {( m_receivedHeartbeatData != null ? m_receivedHeartbeatData.ToString() : "No heartbeats received." )}" );
			Console.WriteLine( $"{preamble}Last Heartbeat Sent: {EnvironmentEx.TickCount64 - m_lastHeartbeatSentTicks}ms ago. (Stop Heartbeat: {StopHeartbeat}) Heartbeat Gap Data: {( m_sentHeartbeatData != null ? m_sentHeartbeatData.ToString() : "No heartbeats sent." )}" );
		}

		/// <summary>
		/// Shuts down both directions, then closes with a one-second linger; a shutdown failure is
		/// logged and the close still runs. Does nothing when the socket is null or no longer
		/// connected.
		/// </summary>
		void CloseCommsSocket()
		{
			if( m_commsSocket?.Connected == true )
			{
				s_trace.TraceEvent( TraceEventType.Verbose, 0, InstanceName + ": CloseCommsSocket: About to shut down comms socket." );
				try
				{
					m_commsSocket?.Shutdown( SocketShutdown.Both );
				}
				catch( Exception e )
				{
					s_trace.TraceEvent( TraceEventType.Error, 0, $"{InstanceName}: Got exception shutting down socket: {e}" );
				}
				m_commsSocket.Close( SocketCloseTimeoutSeconds );
			}
		}

		/// <summary>
		/// Heartbeat timeout in milliseconds, used while the authentication id is still 0.
		/// </summary>
		private const ulong InitialHeartbeatTimeoutPeriodMs = 120000;
		#region IDisposable Support

		/// <summary>
		/// Stops the timer, waits for the receive thread, then disposes the socket. It does not
		/// call Disconnect, so no closing events are raised here.
		/// </summary>
		public void Dispose()
		{
			Dispose( true );
			GC.SuppressFinalize( this );
		}

		protected virtual void Dispose( bool canDisposeManagedResources )
		{
			if( !m_disposed )
			{
				if( canDisposeManagedResources )
				{
					// Waits up to 2 s for a running tick to finish; on timeout the timer is left
					// undisposed and an error is logged.
					if( Monitor.TryEnter( m_heartbeatTimerLock, TimeSpan.FromSeconds(2) ) )
					{
						try
						{
							m_heartbeatTimer?.Dispose();
							m_heartbeatTimer = null;
						}
						finally
						{
							Monitor.Exit(m_heartbeatTimerLock);
						}
					} else
					{
						s_trace.TraceEvent(TraceEventType.Error, 0, $"{InstanceName}: Timed our waiting for heartbeat timer lock!");
					}
					// Skipped on the receive thread itself, as when Dispose is reached from a
					// ConnectionClosed handler. That thread clears m_receiveThreadRunning only
					// after it returns, so waiting there would always run to the 5 s limit.
					if( Thread.CurrentThread.ManagedThreadId != m_receiveThread?.ManagedThreadId )
					{
						ulong timeStart = EnvironmentEx.TickCount64;
						// Polls every 100 ms for up to ReceiveThreadExitTimeoutMs, then goes on
						// even if the thread is still running.
						while( m_receiveThreadRunning && EnvironmentEx.TickCount64 < timeStart + ReceiveThreadExitTimeoutMs )
						{
							Thread.Sleep( 100 );
						}

						s_trace.TraceEvent( TraceEventType.Information, 0, $"{InstanceName}: Waited {EnvironmentEx.TickCount64 - timeStart} for RX thread to finish." );
					}

					m_commsSocket?.Dispose();
					m_commsSocket = null;
				}

				// Set on calls with false too, so later calls do nothing.
				m_disposed = true;
			}
		}

		#endregion IDisposable Support

		#region Data Members

		private const int ReceiveThreadExitTimeoutMs = 5000;

		/// <summary>
		/// Sent to the peer after a connection request; null means no list is sent.
		/// </summary>
		readonly List<string> m_supportedFeatures;
		/// <summary>
		/// 0 until SetAsAuthorised issues an id; VerifyMsg, the heartbeat timeout and
		/// SetAsAuthorised all treat 0 as not yet authorised.
		/// </summary>
		UInt32 m_authenticationId;
		/// <summary>
		/// Prefix passed to CommsUtils.CreateMessagePacket for every outgoing message.
		/// </summary>
		readonly byte[] m_messagePacketHeader;

		private Thread m_receiveThread;
		/// <summary>
		/// Written by the receive thread and polled by Dispose.
		/// </summary>
		private bool m_receiveThreadRunning;

		private Socket m_commsSocket;

		private Timer m_heartbeatTimer;
		/// <summary>
		/// Delay in milliseconds between heartbeat ticks.
		/// </summary>
		const int HeartbeatTimerPulsePeriodMs = 1000;
		/// <summary>
		/// Heartbeat timeout in milliseconds once an id has been issued.
		/// </summary>
		private const ulong HeartbeatTimeoutPeriodMs = 30000;
		/// <summary>
		/// Times from EnvironmentEx.TickCount64; while one is still 0, the gaps traced in
		/// Disconnect and Show count from zero.
		/// </summary>
		ulong m_lastHeartbeatReceivedTicks;
		ulong m_lastHeartbeatSentTicks;
		HeartbeatData m_receivedHeartbeatData;
		HeartbeatData m_sentHeartbeatData;

		bool m_disposed;
		private readonly bool m_useHeartbeatTimer;
		private readonly bool m_timeOutIfWeDontReceiveHeartbeats;

		// This flag stops >multiple< disconnects from happening
		bool m_disconnecting;
		readonly object m_disconnectLock = new object();

		/// <summary>
		/// Shared by all instances; the heartbeat gap trace appears only when the switch level
		/// allows Verbose.
		/// </summary>
		protected static readonly SeverityTraceSource s_trace = new SeverityTraceSource( "RemoteConnection", SourceLevels.Information );

		/// <summary>
		/// Destination hash passed to SendNewMessage for every control message this class sends.
		/// </summary>
		protected static readonly long s_systemMessageHash = HashingJuce.GetJuceHash( "system" );

		/// <summary>
		/// Next id handed out by the constructor, guarded by s_instanceLock.
		/// </summary>
		private static int s_nextUnusedInstanceId = 1;
		private static readonly object s_instanceLock = new object();

		#endregion Data Members
	}
}
