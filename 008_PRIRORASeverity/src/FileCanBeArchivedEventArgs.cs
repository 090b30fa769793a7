/*
 * Carries a settable path string as event data for handlers.
 */
using System;

namespace PRIRORA.Severity {
	public class FileCanBeArchivedEventArgs : EventArgs {
		public FileCanBeArchivedEventArgs(string path) {
			this.Path = path;
		}

		public string Path { get; set; }
	}
}
