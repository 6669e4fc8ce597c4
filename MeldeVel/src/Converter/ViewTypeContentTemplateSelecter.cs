/*
 * Chooses a conversation-view template by item type, taking the templates from the enclosing
 * HuihuaPage found by walking up the visual tree, so items outside such a page get null.
 */
using System;
using System.Windows.Controls;
using System.Windows;
using System.Windows.Media;
using DrariBex.Contacts.ViewModel;
using DrariBex.Core.Node;
using MeldeVel.Huihua;

namespace MeldeVel.Converter
{
    public class ViewTypeContentTemplateSelecter : DataTemplateSelector
    {
        public override DataTemplate SelectTemplate(object item, System.Windows.DependencyObject container)
        {
            FrameworkElement element = container as FrameworkElement;
            // A container that is not a FrameworkElement becomes null here, and the search then
            // returns null at once.
            HuihuaPage huaHuaWindow = this.VisualUpwardSearch<HuihuaPage>(element) as HuihuaPage;
            if (huaHuaWindow == null)
            {
                return null;
            }

            if (item is CheckMsgWindowViewModel)
            {
                return huaHuaWindow.FindResource("dtCheckedMsg") as DataTemplate;
            }
            

            // NodeType is matched by exact, case-sensitive string, so "Teacher" would fall through
            // to null.
            if ((item is NodeBase) && ((item as NodeBase).NodeType == "teacher" || (item as NodeBase).NodeType == "parent" || (item as NodeBase).NodeType == "student" || (item as NodeBase).NodeType == "user"))
                    {
                return huaHuaWindow.FindResource("dtGardaViaPerson") as DataTemplate;
            }
            if ((item is NodeBase) && (item as NodeBase).NodeType == "forum")
            {
                return huaHuaWindow.FindResource("dtGardaViaGroup") as DataTemplate;
            }
            return null;
        }
             DependencyObject VisualUpwardSearch<T>(DependencyObject source)
         {
             // Only an exact type match stops the climb; a subclass of T is passed over.
             while (source != null && source.GetType() != typeof(T))
              source = VisualTreeHelper.GetParent(source);
             return source;
         }
    }
}
