// Stand-in for the C5 generic collection library (not served here): the priority queue with handles that
// GIS.BusinessObjects.SimplifyLine uses, as a binary min-heap.
using System;
using System.Collections.Generic;

namespace C5
{
    /// <summary>Names an item's place in a priority queue, so the item can be replaced later.</summary>
    public interface IPriorityQueueHandle<T>
    {
    }

    /// <summary>A priority queue ordered by the given comparer; the smallest item comes out first.</summary>
    public class IntervalHeap<T>
    {
        private class Handle : IPriorityQueueHandle<T>
        {
            public int Index;
            public T Item;
        }

        private readonly IComparer<T> _comparer;
        private readonly List<Handle> _heap = new List<Handle>();

        public IntervalHeap(IComparer<T> comparer)
        {
            _comparer = comparer;
        }

        public int Count
        {
            get { return _heap.Count; }
        }

        public bool IsEmpty
        {
            get { return _heap.Count == 0; }
        }

        /// <summary>Adds an item and hands back its handle.</summary>
        public bool Add(ref IPriorityQueueHandle<T> handle, T item)
        {
            var node = new Handle { Index = _heap.Count, Item = item };
            _heap.Add(node);
            SiftUp(node.Index);
            handle = node;
            return true;
        }

        /// <summary>Removes and returns the smallest item.</summary>
        public T DeleteMin()
        {
            if (_heap.Count == 0) throw new InvalidOperationException("Priority queue is empty");
            Handle min = _heap[0];
            RemoveAt(0);
            return min.Item;
        }

        /// <summary>Puts a new item in the place of the handle's item and returns the old one.</summary>
        public T Replace(IPriorityQueueHandle<T> handle, T item)
        {
            var node = handle as Handle;
            if (node == null || node.Index < 0 || node.Index >= _heap.Count || _heap[node.Index] != node)
            {
                throw new ArgumentException("Invalid handle", "handle");
            }
            T old = node.Item;
            node.Item = item;
            SiftUp(node.Index);
            SiftDown(node.Index);
            return old;
        }

        private void RemoveAt(int index)
        {
            int last = _heap.Count - 1;
            _heap[index].Index = -1;
            if (index != last)
            {
                _heap[index] = _heap[last];
                _heap[index].Index = index;
            }
            _heap.RemoveAt(last);
            if (index < _heap.Count)
            {
                SiftUp(index);
                SiftDown(_heap[index].Index);
            }
        }

        private void SiftUp(int index)
        {
            while (index > 0)
            {
                int parent = (index - 1) / 2;
                if (_comparer.Compare(_heap[index].Item, _heap[parent].Item) >= 0) break;
                Swap(index, parent);
                index = parent;
            }
        }

        private void SiftDown(int index)
        {
            while (true)
            {
                int smallest = index;
                int left = 2 * index + 1;
                int right = left + 1;
                if (left < _heap.Count && _comparer.Compare(_heap[left].Item, _heap[smallest].Item) < 0) smallest = left;
                if (right < _heap.Count && _comparer.Compare(_heap[right].Item, _heap[smallest].Item) < 0) smallest = right;
                if (smallest == index) break;
                Swap(index, smallest);
                index = smallest;
            }
        }

        private void Swap(int a, int b)
        {
            Handle t = _heap[a];
            _heap[a] = _heap[b];
            _heap[b] = t;
            _heap[a].Index = a;
            _heap[b].Index = b;
        }
    }
}
