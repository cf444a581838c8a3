/*
 * Pairs a view with a Guid that alone defines its identity, and offers static walks over a tree of
 * view containers. GetAllSubViews gathers the children whose ViewType matches, ordered by their
 * control's z-order, and descends depth-first into children that are containers themselves. The
 * two Search methods walk the same tree in container order and stop at the first match, by Guid
 * string or by view reference. The shorter overloads just forward with bLimitPlr false, so those
 * walks also descend into tabbed layout views.
 */
using System;
using System.Collections.Generic;

namespace qualelia.Client.View
{
    public class ContainedView : IEquatable<ContainedView>
    {
        protected Guid guid;
        protected IView view;

        public const string TabbedLayoutViewType = "TabbedLayouts";

        public ContainedView(IView view, Guid guid)
        {
            this.view = view;
            this.guid = guid;
        }

        public Guid Guid => guid;

        public IView View => view;

        /// <summary>
        /// Equality and hashing use the Guid only, so two instances wrapping different views with
        /// the same Guid are equal and collide in sets and dictionaries.
        /// </summary>
        public bool Equals(ContainedView other) => other != null && guid.Equals(other.guid);

        public override bool Equals(object obj) => Equals(obj as ContainedView);

        public override int GetHashCode() => guid.GetHashCode();

        /// <summary>
        /// A view implementing IViewWithEnable reports its own state. Any other view falls back to
        /// the Enabled flag of its MainControl, which must then be non-null.
        /// </summary>
        public bool GetViewEnabled()
        {
            if (view is IViewWithEnable viewWithEnable)
                return viewWithEnable.IsViewEnabled;
            return view.MainControl.Enabled; //very old view plugin probably
        }

        public void SetViewEnabled(bool value)
        {
            if (view is IViewWithEnable viewWithEnable)
                viewWithEnable.IsViewEnabled = value;
            else
                view.MainControl.Enabled = value; //very old view plugin probably
        }

        public static List<ContainedView> GetAllSubViews(string viewType, bool bRecursive,
            IViewContainer parentView) =>
            GetAllSubViews(viewType, bRecursive, false, parentView);


        /// <summary>
        /// Static method to gather all child of type IViewType
        /// </summary>
        /// <param name="viewType">the type of the view</param>
        /// <param name="bRecursive">true if it should look in subviews too</param>
        /// <param name="parentView"></param>
        /// <param name="bLimitPlr">if true, stops at tabbedlayoutview</param>
        /// <returns>list of child containedviews with specified type</returns>
        public static List<ContainedView> GetAllSubViews(string viewType, bool bRecursive, bool bLimitPlr,
            IViewContainer parentView)
        {
            var retList = new List<ContainedView>();
            // GetContainedViews(null) supplies the children, and the returned list is sorted in
            // place.
            var containedViews = parentView.GetContainedViews(null);
            containedViews.Sort((x, y) =>
            {
                // Children whose MainControl or its Parent is null get int.MaxValue and sort after
                // all placed controls. Lower child index, the front of the WinForms z-order, comes
                // first: indices 2, 0 and an unplaced view give the order 0, 2, unplaced.
                int a = x.view.MainControl?.Parent != null ? x.view.MainControl.Parent.Controls.GetChildIndex(x.view.MainControl) : int.MaxValue;
                int b = y.view.MainControl?.Parent != null ? y.view.MainControl.Parent.Controls.GetChildIndex(y.view.MainControl) : int.MaxValue;
                return a.CompareTo(b);
            }); //sort along z-order
            foreach (ContainedView childView in containedViews)
            {
                IView v = childView.view;
                // A null or empty viewType matches every view. A match is added before its
                // descendants, so the result lists each child followed by everything under it.
                if (string.IsNullOrEmpty(viewType) || v.ViewType == viewType)
                    retList.Add(childView);
                if (!bRecursive) continue;
                // With bLimitPlr, a tabbed layout view can still be returned itself, but its
                // contents are not searched.
                if (bLimitPlr && v.ViewType == TabbedLayoutViewType) continue; //don't look in tabbed layouts
                if (!(v is IViewContainer container)) continue;
                retList.AddRange(GetAllSubViews(viewType, true, bLimitPlr, container));
            }
            return retList;
        }

        public static ContainedView SearchAllSubViews(string guid, bool bRecursive, IViewContainer parentView)
        {
            if (string.IsNullOrEmpty(guid)) return null;
            return SearchAllSubViews(guid, bRecursive, false, parentView);
        }

        public static ContainedView SearchAllSubViews(string guid, bool bRecursive, bool bLimitPlr, IViewContainer parentView)
        {
            if (string.IsNullOrEmpty(guid)) return null;
            // Children are taken unsorted, and each is descended into before the next sibling is
            // checked, so a match nested under an earlier child wins over a later direct child.
            foreach (ContainedView childView in parentView.GetContainedViews(null))
            {
                IView v = childView.view;
                // Comparison is with Guid.ToString(), the lowercase hyphenated form, so a guid
                // string written with braces or in uppercase never matches.
                if (childView.Guid.ToString() == guid) return childView;
                if (!bRecursive) continue;
                if (bLimitPlr && v.ViewType == TabbedLayoutViewType) continue; // don't look in tabbed layouts
                if (!(v is IViewContainer container)) continue;
                ContainedView csv = SearchAllSubViews(guid, true, bLimitPlr, container);
                if (csv != null) return csv;
            }
            return null;
        }

        public static ContainedView SearchContainedView(IView view, bool bRecursive, IViewContainer parentView)
        {
            if (view == null) return null;
            return SearchContainedView(view, bRecursive, false, parentView);
        }

        public static ContainedView SearchContainedView(IView view, bool bRecursive, bool bLimitPlr, IViewContainer parentView)
        {
            if (view == null) return null;
            foreach (ContainedView childView in parentView.GetContainedViews(null))
            {
                IView v = childView.view;
                // Interfaces have no overloaded ==, so this is reference equality: only the very
                // same view object matches.
                if (v == view) return childView;
                if (!bRecursive) continue;
                if (bLimitPlr && v.ViewType == TabbedLayoutViewType) continue;// don't look in tabbed layouts
                if (!(v is IViewContainer)) continue;
                ContainedView csv = SearchContainedView(view, true, bLimitPlr, (IViewContainer)v);
                if (csv != null) return csv;
            }
            return null;
        }
    }
}
