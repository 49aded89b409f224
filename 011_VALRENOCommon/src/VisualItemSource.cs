using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using System.Windows;
using System.Collections.ObjectModel;

namespace VALRENO.Common
{
    /// <summary>
    /// Keeps a collection of visual objects, plus a quad tree of the visible ones for spatial
    /// queries by ZoomableCanvas.
    /// </summary>
    public class VisualItemSource : ObservableCollection<IVisualObject>, ZoomableCanvas.ISpatialItemsSource
    {
        private System.Random _randomNumberGenerator= new System.Random();

        #region QuadTree

       private  PriorityQuadTree<IVisualObject> _quadTree;

       private PriorityQuadTree<IVisualObject> QuadTree
       {
           get
           {
               if (_quadTree == null)
               {
                   _quadTree = new PriorityQuadTree<IVisualObject>();
                   // The extent is centred on zero and spans as much of the double range as a
                   // finite width allows, so the tree accepts practically any bound without resizing.
                   _quadTree.Extent = new Rect(double.MinValue / 2, double.MinValue / 2, double.MaxValue, double.MaxValue);
               }
               return _quadTree;
           }
       }
       #endregion

       // Define an event raised when the extent changes
       public event EventHandler ExtentChanged;
       // Define an event raised when a large change is made
       public event EventHandler QueryInvalidated;

       // Cache the extent
       private Nullable<Rect> _extent;

       // Return the extent of the items (that is, x=0, y=0 to x=width,y=height)
       public Rect Extent
       {
           get
           {
               // If the extent has not been calculated, do it now
               if (!_extent.HasValue)
               {
                   // Built lazily. Until then the extent is the 0,0,100,100 seed unioned with the
                   // visible bounds.
                   this.RecalculateExtent();
               }

               // Return the extent
               return (Rect)_extent;
           }
       }

       public new IList<IVisualObject> Items
       {
           get
           {
               return base.Items;
           }
       }

       /// <summary>
       /// Add an item.
       /// </summary>
       /// <param name="value">The value to add.</param>
       /// <param name="minPriority">The min priority.</param>
       /// <returns>The index of the item.</returns>
       public int AddVisualObject(IVisualObject value, int minPriority = 0)
       {
           // Call the normal add method (to update the collection)
           this.Add(value);

           // Only visible items go into the tree and the extent. Hidden ones are still in the
           // collection but never show up in queries.
           if (value.IsVisible)
           {
               // Add it to the quad tree
               QuadTree.Insert(value, value.Bound, minPriority + _randomNumberGenerator.Next(0, 100));

               // Update the extent if this value goes outside of the previous extent.
               _extent = Rect.Union(Extent, value.Bound);
           }

           // Always 0, not the item's position.
           return 0;
       }

       /// <summary>
       /// Add an item.
       /// </summary>
       /// <param name="enumerable">The values to add.</param>
       /// <param name="minPriority">The min priority.</param>
       /// <returns>The index of the item.</returns>
       public int AddVisualObject(IEnumerable<IVisualObject> enumerable, int minPriority = 0)
       {
           // Call the normal add method (to update the collection)
           foreach (IVisualObject value in enumerable)
           {
               this.Add(value);

               // The extent grows as items arrive but never shrinks here. Removals need
               // RecalculateExtent.
               if (value.IsVisible)
               {
                   // Update the extent if this value goes outside of the previous extent.
                   _extent = Rect.Union(Extent, value.Bound);
               }
           }

           // The sequence is enumerated twice, so it must give the same items both times. A
           // one-shot iterator would end up in the collection but not in the tree.
           foreach (IVisualObject value in enumerable)
           {
               if (value.IsVisible)
               {
                   // Add it to the quad tree
                   QuadTree.Insert(value, value.Bound, minPriority + _randomNumberGenerator.Next(0, 100));
               }
           }

           return 0;
       }

       public void RemoveVisualObject(IVisualObject value)
       {
           // Depends on IsVisible being unchanged since insertion. If it has flipped, the item
           // stays in the tree or is never removed.
           if (value.IsVisible)
           {

               // Remove from quad tree
               QuadTree.Remove(value);
           }
           this.Remove(value);
       }

       /// <summary>
       /// Return a collection of indicies of items displayed
       /// </summary>
       /// <param name="rectangle"></param>
       /// <returns></returns>
       public IEnumerable<int> Query(Rect rectangle)
       {
           // IndexOf is a linear scan, so a query costs O(hits × count).
           foreach (IVisualObject value in QuadTree.GetItemsIntersecting(rectangle))
           {
               // Find the index
               int index = this.IndexOf(value);
               // yield the next index.
               yield return index;
           }
       }

       /// <summary>
       /// Return a collection of items displayed
       /// </summary>
       /// <param name="rectangle"></param>
       /// <returns></returns>
       public IEnumerable<IVisualObject> QueryItems(Rect rectangle)
       {
           foreach (IVisualObject value in QuadTree.GetItemsIntersecting(rectangle))
           {
               // yield the next value.
               yield return value;
           }
       }

       /// <summary>
       /// Return a collection of items displayed
       /// </summary>
       /// <param name="rectangle"></param>
       /// <returns></returns>
       public IEnumerable<IVisualObject> QueryItemsInside(Rect rectangle)
       {
           foreach (IVisualObject value in QuadTree.GetItemsInside(rectangle))
           {
               // yield the next value.
               yield return value;
           }
       }

       public void ClearSelection()
       {
           foreach (IVisualObject item in this.Items)
           {
               item.IsSelected = false;
           }
       }

       /// <summary>
       /// Adds to the current selection and clears nothing. Call ClearSelection first to replace
       /// it.
       /// </summary>
       public void SelectItemsInside(Rect items)
       {
           foreach (IVisualObject item in this.QueryItemsInside(items))
           {
               item.IsSelected = true;
           }
       }

       public void SelectItems(Rect items)
       {
           foreach (IVisualObject item in this.QueryItems(items))
           {
               item.IsSelected = true;
           }
       }

       /// <summary>
       /// Raises both events so the canvas reloads its extent and re-runs its visible-area query.
       /// </summary>
       public void RefreshView()
       {
           if (ExtentChanged != null) ExtentChanged(this, EventArgs.Empty);
           if (QueryInvalidated != null) QueryInvalidated(this, EventArgs.Empty);
       }

       /// <summary>
       /// Recalculate the extent
       /// </summary>
       public void RecalculateExtent()
       {
           // The seed rectangle means the extent always includes 0,0–100,100, even with no items.
           // For example, a single item at 200,200,10,10 gives 0,0,210,210.
           Rect extent = new Rect(0, 0, 100, 100);

           foreach (IVisualObject item in this)
           {
               if (item.IsVisible)
               {
                   extent.Union(item.Bound);
               }
           }

           // Cache the new extent
           _extent = extent;

           if (ExtentChanged != null) ExtentChanged(this, EventArgs.Empty);
       }

       /// <summary>
       /// Reindex the quad tree.
       /// </summary>
       public void ReIndexQuadTree()
       {
           // Clear
           QuadTree.Clear();

           // Add all of them to the QuadTree
           foreach (IVisualObject item in this)
           {
               // Priorities are random from 0 to 99 on each reindex, so the order among
               // overlapping items can change.
               if (item.IsVisible)
               {
                   // Add it to the quad tree
                   QuadTree.Insert(item, item.Bound, _randomNumberGenerator.Next(0, 100));
               }
           }

           RecalculateExtent();
       }

       /// <summary>
       /// Call this after the bounds of already-indexed items change. Every old entry is removed
       /// before anything is reinserted, so items in the collection are never indexed twice. The
       /// extent is not recalculated.
       /// </summary>
       public void UpdateQuadTree(IEnumerable<IVisualObject> collection)
       {
           foreach (IVisualObject item in collection)
           {
               if (item.IsVisible)
               {
                  QuadTree.Remove(item);
               }
           }
           foreach (IVisualObject item in collection)
           {
               if (item.IsVisible)
               {
                   // Add it to the quad tree
                   QuadTree.Insert(item, item.Bound, _randomNumberGenerator.Next(0, 100));
               }
           }

       }


       public IEnumerable<T> SelectedObjects<T>()
       {
           foreach (IVisualObject item in this)
           {
               if (item.IsSelected && item is T)
               {
                   yield return (T)item;
               }
           }
       }
    }
}
