using System.Collections.Generic;

namespace Factories
{
    /// <summary>
    /// The undo history of an object: the records of its changes, in the order they were made.
    /// A record that the last one can take in is merged into it, and a merged record that changes
    /// nothing is dropped. Nothing is recorded while a record is being undone or redone.
    /// </summary>
    public class ChangeHistory
    {
        private readonly List<ChangeRecord> undoRecords = new List<ChangeRecord>();
        private readonly List<ChangeRecord> redoRecords = new List<ChangeRecord>();
        private int restoreDepth;

        /// <summary>
        /// Tells whether changes are being recorded now.
        /// </summary>
        public bool IsRecording()
        {
            return restoreDepth == 0;
        }

        /// <summary>
        /// Adds a record of a change that has just been made.
        /// </summary>
        public void Record(ChangeRecord record)
        {
            if (!IsRecording())
            {
                return;
            }
            redoRecords.Clear();
            int last = undoRecords.Count - 1;
            if (last >= 0 && undoRecords[last].CanMerge(record))
            {
                undoRecords[last].Merge(record);
                if (undoRecords[last].IsEmpty())
                {
                    undoRecords.RemoveAt(last);
                }
                return;
            }
            if (last >= 0 && undoRecords[last].Matches(record))
            {
                undoRecords[last].CompleteWith(record);
            }
            undoRecords.Add(record);
        }

        /// <summary>
        /// Adds a record of a change that has just been made.
        /// </summary>
        public void Add(ChangeRecord record)
        {
            Record(record);
        }

        /// <summary>
        /// Tells whether changes are being logged now.
        /// </summary>
        public bool IsEnabled()
        {
            return IsRecording();
        }

        /// <summary>
        /// Adds a record of a change that has just been made.
        /// </summary>
        public void Write(ChangeRecord record)
        {
            Record(record);
        }

        /// <summary>
        /// Adds a record of a change that has just been made.
        /// </summary>
        public void AppendEntry(ChangeRecord record)
        {
            Record(record);
        }

        /// <summary>
        /// Starts restoring a recorded state; nothing is recorded until the matching EndRestore.
        /// </summary>
        public void BeginRestore()
        {
            restoreDepth++;
        }

        /// <summary>
        /// Ends restoring a recorded state.
        /// </summary>
        public void EndRestore()
        {
            restoreDepth--;
        }

        /// <summary>
        /// Stops recording until the matching Resume, as while a record replays a change.
        /// </summary>
        public void Suspend()
        {
            BeginRestore();
        }

        /// <summary>
        /// Records again once every Suspend has been matched.
        /// </summary>
        public void Resume()
        {
            EndRestore();
        }

        /// <summary>
        /// Tells whether there is a change to undo.
        /// </summary>
        public bool CanUndo()
        {
            return undoRecords.Count > 0;
        }

        /// <summary>
        /// Tells whether there is an undone change to redo.
        /// </summary>
        public bool CanRedo()
        {
            return redoRecords.Count > 0;
        }

        /// <summary>
        /// Undoes the last change.
        /// </summary>
        public void Undo()
        {
            ChangeRecord record = undoRecords[undoRecords.Count - 1];
            undoRecords.RemoveAt(undoRecords.Count - 1);
            BeginRestore();
            try
            {
                record.Undo();
                if (record.IsStart)
                {
                    record.Finish();
                }
            }
            finally
            {
                EndRestore();
            }
            redoRecords.Add(record);
        }

        /// <summary>
        /// Redoes the last undone change.
        /// </summary>
        public void Redo()
        {
            ChangeRecord record = redoRecords[redoRecords.Count - 1];
            redoRecords.RemoveAt(redoRecords.Count - 1);
            BeginRestore();
            try
            {
                record.Redo();
                if (record.IsMarked)
                {
                    record.Close();
                }
            }
            finally
            {
                EndRestore();
            }
            undoRecords.Add(record);
        }

        /// <summary>
        /// Forgets every record.
        /// </summary>
        public void Clear()
        {
            undoRecords.Clear();
            redoRecords.Clear();
        }
    }
}
