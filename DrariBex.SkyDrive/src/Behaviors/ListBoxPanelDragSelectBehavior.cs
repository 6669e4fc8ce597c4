/*
 * Adds rubber-band selection to a ListBox's items panel. Once the panel loads inside a ListBox, it
 * adds a CustomAdorner and hooks mouse handlers that share myDragStartPoint. A left press stores
 * that point and captures the mouse. Each move highlights the rectangle from the point to the
 * pointer and calls Selected() on the contents GetItemAt finds under it. A left release clears the
 * point.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Interactivity;
using System.Windows.Media;
using DrariBex.SkyDrive.Core;

namespace DrariBex.SkyDrive.Behaviors
{

    public class ListBoxPanelDragSelectBehavior : Behavior<UIElement>
    {

        CustomAdorner myAdorner { get; set; }
        /// <summary>
        /// Null outside a drag, which keeps MouseMove from selecting anything.
        /// </summary>
        Point? myDragStartPoint { get; set; }

        protected override void OnAttached()
        {
            base.OnAttached();

            Panel panel = AssociatedObject as Panel;

            if (panel != null)
            {
                panel.Loaded += new RoutedEventHandler(panel_Loaded);
            }
        }
        private void panel_Loaded(object sender, RoutedEventArgs e1)
        {
            Panel panel = sender as Panel;

            // A panel built from a ListBox's ItemsPanel has an ItemsPresenter as TemplatedParent
            // and the ListBox above that; any other placement gets no adorner and no handlers.
            ItemsPresenter itemsPresenter = panel.TemplatedParent as ItemsPresenter;
            if (itemsPresenter != null)
            {

                ListBox lstbox = itemsPresenter.TemplatedParent as ListBox;

                if (lstbox != null)
                {
                    AdornerLayer adornerLayer = AdornerLayer.GetAdornerLayer(panel);
                    adornerLayer.Add(myAdorner = new CustomAdorner(panel));


                    panel.MouseDown += (o, e) =>
                    {
                        // A press with left Ctrl held starts no drag; right Ctrl is not checked.
                        if (Keyboard.IsKeyDown(Key.LeftCtrl))
                        {
                            return;
                        }


                        if (e.ChangedButton == MouseButton.Left)
                        {
                            myDragStartPoint = e.GetPosition(panel);
                            // Capture keeps move and up events coming to the panel after the
                            // pointer leaves it, so the ending release is not missed.
                            panel.CaptureMouse();
                        }

                    };

                    panel.MouseMove += (o, e) =>
                    {

                        if (myDragStartPoint.HasValue)
                        {
                            // Rect(Point, Vector) normalizes negative sizes, so dragging up or
                            // left works: start (10,20) to (4,50) gives offset (-6,30), so x=4,
                            // y=20, width 6, height 30.
                            Rect selectionArea = new Rect(myDragStartPoint.Value, e.GetPosition(panel) - myDragStartPoint.Value);
                            myAdorner.HighlightArea = selectionArea;
                            List<ISelecteble> selectedItems = GetItemAt<ISelecteble>(panel, selectionArea);
                            if (selectedItems.Count > 0)
                            {
                                // Selection is rebuilt on every move: the ListBox selection is
                                // cleared, then Selected() is called on each hit item's Content,
                                // which must implement ISelecteble.
                                lstbox.SelectedItem = null;

                                if (lstbox.SelectedItems != null)
                                {
                                    lstbox.SelectedItems.Clear();
                                }


                                foreach (var i in selectedItems)
                                {
                                    i.Selected();
                                }
                            }
                            else
                            {

                                lstbox.SelectedItem = null;
                                if (lstbox.SelectedItems != null)
                                {
                                    lstbox.SelectedItems.Clear();
                                }
                            }
                        }
                    };

                    panel.MouseUp += (o, e) =>
                    {
                        if (e.ChangedButton == MouseButton.Left)
                        {
                            myDragStartPoint = null;
                            // A zero-size Rect hides the highlight.
                            myAdorner.HighlightArea = new Rect();
                            panel.ReleaseMouseCapture();
                        }
                    };
                }
            }
        }
        protected override void OnDetaching()
        {
            base.OnDetaching();
            Panel panel = AssociatedObject as Panel;

            if (panel != null)
            {
                panel.Loaded -= new RoutedEventHandler(panel_Loaded);
            }
        }

        /// <summary>
        /// Returns the Content, cast to T, of each ListBoxItem visited by a geometry hit test with
        /// areaOfInterest. Collecting happens in the filter callback, where returning Continue
        /// descends into children, and the result callback does nothing. Content of another type
        /// makes the cast throw InvalidCastException.
        /// </summary>
        public static List<T> GetItemAt<T>(Panel wrap, Rect areaOfInterest)
        {
            List<T> rect = new List<T>();
            GeometryHitTestParameters hitTestParameters = new GeometryHitTestParameters(new RectangleGeometry(areaOfInterest));
            HitTestResultCallback callback = x => HitTestResultBehavior.Continue;
            HitTestFilterCallback filterCallback = x =>
            {
                if (x is ListBoxItem)
                {
                    var itemData = (T)((ListBoxItem)x).Content;
                    rect.Add(itemData);
                }
                return HitTestFilterBehavior.Continue;
            };

            VisualTreeHelper.HitTest(wrap, filterCallback, callback, hitTestParameters);
            return rect;
        }
    }
}
