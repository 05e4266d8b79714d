/*
 * Compresses a byte range into gzip form and restores whole gzip streams into memory; also defines
 * a pair of undoable commands that toggle an editor. ResumeEditCommand activates its editor on
 * redo and deactivates it on undo. SuspendEditCommand does the reverse until it is marked
 * completed, and it recognises a resume command for the same editor as its match.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Threading.Tasks;
using App.Layout;
using Factories;

namespace App.Tree
{
	public class GZipHelper
	{
		public static void Compress(string fileName, byte[] data, int offset, int count)
		{
			// FileMode.Create overwrites any existing file; the inner gzip stream is disposed
			// first, so its footer is written before the file closes.
			using (Stream file = File.Open(fileName, FileMode.Create))
			using (Stream stream = new GZipStream(file, CompressionLevel.Optimal))
			{
				stream.Write(data, offset, count);
			}
		}

		public static async Task CompressAsync(Stream destination, byte[] data, int offset, int count)
		{
			// Disposing the gzip stream also closes destination, so callers cannot use it
			// afterwards.
			using (Stream stream = new GZipStream(destination, CompressionLevel.Optimal))
			{
				await stream.WriteAsync(data, offset, count);
			}
		}

		public static Stream DecompressFile(string fileName)
		{
			// The file can close on return because Decompress has already copied all of its
			// contents into memory.
			using (Stream file = File.Open(fileName, FileMode.Open, FileAccess.Read))
			{
				return Decompress(file);
			}
		}

		public static Stream Decompress(Stream source)
		{
			// Disposing the gzip stream also closes source. The returned stream stays readable
			// because every decompressed byte is copied first; for example, 5000 bytes might
			// arrive as reads of 2048, 2048 and 904, and a read of 0 ends the loop.
			using (Stream stream = new GZipStream(source, CompressionMode.Decompress))
			{
				List<byte> bytes = new List<byte>();
				byte[] buffer = new byte[2048];
				while (true)
				{
					int read = stream.Read(buffer, 0, buffer.Length);
					if (read == 0)
					{
						break;
					}
					for (int i = 0; i < read; i++)
					{
						bytes.Add(buffer[i]);
					}
				}
				return new MemoryStream(bytes.ToArray(), 0, bytes.Count);
			}
		}

		public static async Task<Stream> DecompressAsync(Stream source)
		{
			using (Stream stream = new GZipStream(source, CompressionMode.Decompress))
			{
				List<byte> bytes = new List<byte>();
				byte[] buffer = new byte[2048];
				while (true)
				{
					int read = await stream.ReadAsync(buffer, 0, buffer.Length);
					if (read == 0)
					{
						break;
					}
					for (int i = 0; i < read; i++)
					{
						bytes.Add(buffer[i]);
					}
				}
				return new MemoryStream(bytes.ToArray(), 0, bytes.Count);
			}
		}
	}

	public class ResumeEditCommand : UndoableCommand
	{
		protected readonly IPlotControl editor;

		public ResumeEditCommand(IPlotControl editor)
		{
			this.editor = editor;
		}

		public IPlotControl Editor
		{
			get
			{
				return this.editor;
			}
		}

		public override void Undo()
		{
			base.Undo();
			this.editor.Deactivate();
		}

		public override void Redo()
		{
			base.Redo();
			this.editor.Activate();
		}

		public override string ToString()
		{
			return "Resume the project editor modification";
		}
	}

	public class SuspendEditCommand : UndoableCommand
	{
		protected readonly IPlotControl editor;

		private bool completed;

		public SuspendEditCommand(IPlotControl editor)
		{
			this.editor = editor;
		}

		public IPlotControl Editor
		{
			get
			{
				return this.editor;
			}
		}

		public override void Undo()
		{
			base.Undo();
			// Once MarkCompleted has run, undo and redo still call the base class but leave the
			// editor untouched.
			if (!this.completed)
			{
				this.editor.Activate();
			}
		}

		public override void Redo()
		{
			base.Redo();
			if (!this.completed)
			{
				this.editor.Deactivate();
			}
		}

		public override bool MatchesEditor(ChangeRecord record)
		{
			ResumeEditCommand command = record as ResumeEditCommand;
			// Only a resume command holding this same editor instance matches, since == on an
			// interface type compares references.
			return command != null && command.Editor == this.editor;
		}

		public override void MarkCompleted(ChangeRecord record)
		{
			this.completed = true;
		}

		public override bool IsCompleted
		{
			get
			{
				return this.completed;
			}
		}

		public override string ToString()
		{
			return "Suspend the project editor modification";
		}
	}
}
