/*
 * Carries a file command and up to three argument slots as serializable event data. Each
 * constructor fills only the slots it takes; any slot it skips stays null, except in the
 * parameterless constructor, which starts both list slots empty. The first and third slots are
 * lists and the second is a single string. Overloads that take a single string wrap it in a
 * one-element list. ToDisplayString renders the command and all three slots as text.
 */
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization;
using ProtoBuf;

namespace PRIRORA.NetworkTypes

{
	[DataContract]
	[ProtoContract]
	public class FileCmdAssignerArgs : ValueEventArgs {
		/// <summary>
		/// The fields are readonly, so after construction only the contents of the lists can
		/// change.
		/// </summary>
		[DataMember]
		[ProtoMember(1)]
		private readonly FileCommand m_fileCommand;
		public FileCommand FileCmd { get { return m_fileCommand; } }

		[DataMember]
		[ProtoMember(2)]
		private readonly List<string> m_firstArgument;
		public List<string> FirstArgument {get { return m_firstArgument; }}

		[DataMember]
		[ProtoMember(3)]
		private readonly string m_secondArgument;
		public string SecondArgument { get { return m_secondArgument; } }

		[DataMember]
		[ProtoMember(4)]
		private readonly List<string> m_thirdArgument;
		public List<string> ThirdArgument { get { return m_thirdArgument; } }

		[DataMember]
		[ProtoMember(5)]
		private readonly FileAttributes m_attributes;
		public FileAttributes Attributes { get { return m_attributes; } }

		[DataMember]
		[ProtoMember(6)]
		public BrowserPaneType PaneType { get; set; }

		public FileCmdAssignerArgs(FileCommand cmd) {
			m_fileCommand = cmd;
		}

		public FileCmdAssignerArgs(FileCommand cmd, string firstArg) {
			m_fileCommand = cmd;
			m_firstArgument = new List<string> { firstArg };
		}

		public FileCmdAssignerArgs(FileCommand cmd, List<string> firstArg) {
			m_fileCommand = cmd;
			m_firstArgument = firstArg;
		}

		public FileCmdAssignerArgs(FileCommand cmd, List<string> firstArg, FileAttributes attributes) {
			m_fileCommand = cmd;
			m_firstArgument = firstArg;
			m_attributes = attributes;
		}

		public FileCmdAssignerArgs(FileCommand cmd, string firstArg, string secondArg) {
			m_fileCommand = cmd;
			m_firstArgument = new List<string>();
			m_firstArgument.Add(firstArg);
			m_secondArgument = secondArg;
		}

		public FileCmdAssignerArgs(FileCommand cmd, List<string> firstArg, string secondArg) {
			m_fileCommand = cmd;
			m_firstArgument = firstArg;
			m_secondArgument = secondArg;
		}

		public FileCmdAssignerArgs(FileCommand cmd, List<string> firstArg, string secondArg, string thirdArg) {
			m_fileCommand = cmd;
			m_firstArgument = firstArg;
			m_secondArgument = secondArg;
			m_thirdArgument = new List<string>();
			m_thirdArgument.Add(thirdArg);
		}

		public FileCmdAssignerArgs(FileCommand cmd, List<string> firstArg, string secondArg, List<string> thirdArg) {
			m_fileCommand = cmd;
			m_firstArgument = firstArg;
			m_secondArgument = secondArg;
			m_thirdArgument = thirdArg;
		}

		public FileCmdAssignerArgs() {
			m_firstArgument = new List<string>();
			m_thirdArgument = new List<string>();
		}

		public override string ToDisplayString() {
			// Null slots print as empty. With first argument ["a","b"], second "x" and no third,
			// the text is "Cmd= CMD: arg1=a,b: arg2=x: arg3=", where CMD is the command's enum
			// name.
			return "Cmd= " + m_fileCommand.ToString() +
				 ": arg1=" + string.Join(",", (m_firstArgument ?? new List<string>()).ToArray()) +
				 ": arg2=" + m_secondArgument + ": arg3=" + string.Join(",", (m_thirdArgument ?? new List<string>()).ToArray());
		}
	}
}
