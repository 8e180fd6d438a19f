/*
 * Declares a file store that reports whether it is enabled, its size and the space available.
 */
using System;

namespace gs.file
{
	public interface FileSystem
	{
		bool Enabled { get; }

		long Size { get; }

		long SpaceAvailable { get; }

		event EventHandler FileDeleteSuccess;
		event EventHandler FileDeleteFailure;
		event EventHandler FileReadSuccess;
        event EventHandler FileReadFailure;
        event EventHandler FileWriteSuccess;
		event EventHandler FileWriteFailure;

		/// <summary>
		/// Only Exists answers directly. Del, Read and Write return void, so their outcomes can
		/// reach callers only through the paired success and failure events.
		/// </summary>
		bool Exists(string path);

		void Del(string path);

		void Read(string path);

		void Write(string path, byte[] obj);
	}
}
