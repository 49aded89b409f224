using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;

namespace VALRENO.Common
{
    /// <summary>
    /// Keeps arrays of values by key in a data file of a folder, so that large results stay out of
    /// memory. Written arrays are held until the held values reach the block size, then appended to
    /// "&lt;name&gt;.dat" together with their place, which "&lt;name&gt;.idx" records, so a later writer on the
    /// same folder and name reads them back.
    /// </summary>
    public class ArrayWriter<T> where T : struct
    {
        #region Private Members

        private readonly string _dataPath;

        private readonly string _indexPath;

        private readonly int _blockSize;

        private readonly int _valueSize = Marshal.SizeOf(typeof(T));

        private readonly Dictionary<Guid, T[]> _pending = new Dictionary<Guid, T[]>();

        private int _pendingCount;

        private Dictionary<Guid, KeyValuePair<long, int>> _index;

        #endregion

        public ArrayWriter(string folderPath, string name, int blockSize)
        {
            _dataPath = Path.Combine(folderPath, name + ".dat");
            _indexPath = Path.Combine(folderPath, name + ".idx");
            _blockSize = blockSize;
        }

        /// <summary>
        /// The place (offset in values, count) of each array in the data file.
        /// </summary>
        private Dictionary<Guid, KeyValuePair<long, int>> Index
        {
            get
            {
                if (_index == null)
                {
                    _index = new Dictionary<Guid, KeyValuePair<long, int>>();

                    if (File.Exists(_indexPath))
                    {
                        foreach (string line in File.ReadAllLines(_indexPath))
                        {
                            string[] fields = line.Split(',');
                            _index[new Guid(fields[0])] = new KeyValuePair<long, int>(long.Parse(fields[1]), int.Parse(fields[2]));
                        }
                    }
                }

                return _index;
            }
        }

        public void WriteoutFlow(Guid id, T[] values)
        {
            if (_pending.ContainsKey(id))
            {
                _pendingCount -= _pending[id].Length;
            }

            _pending[id] = values;
            _pendingCount += values.Length;

            if (_pendingCount >= _blockSize)
            {
                Flush();
            }
        }

        public T[] ReadOutFlow(Guid id)
        {
            T[] values;

            if (_pending.TryGetValue(id, out values))
            {
                return values;
            }

            KeyValuePair<long, int> place;

            if (!Index.TryGetValue(id, out place) || !File.Exists(_dataPath))
            {
                return new T[0];
            }

            byte[] bytes = new byte[place.Value * _valueSize];

            using (FileStream stream = new FileStream(_dataPath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            {
                stream.Seek(place.Key * _valueSize, SeekOrigin.Begin);
                stream.Read(bytes, 0, bytes.Length);
            }

            values = new T[place.Value];
            Buffer.BlockCopy(bytes, 0, values, 0, bytes.Length);
            return values;
        }

        /// <summary>
        /// Appends the held arrays to the data file and records their places.
        /// </summary>
        private void Flush()
        {
            if (_pending.Count == 0)
            {
                return;
            }

            Directory.CreateDirectory(Path.GetDirectoryName(_dataPath));

            using (FileStream stream = new FileStream(_dataPath, FileMode.Append, FileAccess.Write))
            {
                foreach (KeyValuePair<Guid, T[]> entry in _pending)
                {
                    byte[] bytes = new byte[entry.Value.Length * _valueSize];
                    Buffer.BlockCopy(entry.Value, 0, bytes, 0, bytes.Length);
                    Index[entry.Key] = new KeyValuePair<long, int>(stream.Position / _valueSize, entry.Value.Length);
                    stream.Write(bytes, 0, bytes.Length);
                }
            }

            List<string> lines = new List<string>();
            foreach (KeyValuePair<Guid, KeyValuePair<long, int>> entry in Index)
            {
                lines.Add(entry.Key + "," + entry.Value.Key + "," + entry.Value.Value);
            }

            File.WriteAllLines(_indexPath, lines);
            _pending.Clear();
            _pendingCount = 0;
        }

        /// <summary>
        /// Forgets every array and deletes the files.
        /// </summary>
        public void Clear()
        {
            _pending.Clear();
            _pendingCount = 0;
            _index = new Dictionary<Guid, KeyValuePair<long, int>>();

            foreach (string path in new[] { _dataPath, _indexPath })
            {
                if (File.Exists(path))
                {
                    File.Delete(path);
                }
            }
        }
    }
}
