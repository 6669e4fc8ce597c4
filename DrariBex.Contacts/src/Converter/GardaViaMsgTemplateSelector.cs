/*
 * Lets WPF pick a chat-message template by message type and direction. Types "0" to "3" map to
 * resource keys, and the key ending in "1" is used for sent messages.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using DrariBex.Core.GardaVia;

namespace DrariBex.Contacts.Converter
{
    public class GardaViaMsgTemplateSelector : DataTemplateSelector
    {
        /// <summary>
        /// Example: a received item with Type "2" gets "soundMsgTemplate", and a sent one gets
        /// "soundMsgTemplate1". Any other type, or an item that is not a
        /// GardaViaMessageItemViewModel, returns null, and WPF then falls back to its default.
        /// FindResource throws if the key is absent from the container's resource scope.
        /// </summary>
        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            FrameworkElement conainerElement = container as FrameworkElement;
            if (item is GardaViaMessageItemViewModel)
            {
                if (((GardaViaMessageItemViewModel)item).Type == "0")
                {
                    if (((GardaViaMessageItemViewModel)item).IsSend)
                    return conainerElement.FindResource("commonMsgTemplate1") as DataTemplate;
                    else
                        return conainerElement.FindResource("commonMsgTemplate") as DataTemplate;
                }
                else if (((GardaViaMessageItemViewModel)item).Type == "1")
                {
                    if (((GardaViaMessageItemViewModel)item).IsSend)
                        return conainerElement.FindResource("imageMsgTemplate1") as DataTemplate;
                    else
                        return conainerElement.FindResource("imageMsgTemplate") as DataTemplate;
                }
                else if (((GardaViaMessageItemViewModel)item).Type == "2")
                {
                    if (((GardaViaMessageItemViewModel)item).IsSend)
                        return conainerElement.FindResource("soundMsgTemplate1") as DataTemplate;
                    else
                        return conainerElement.FindResource("soundMsgTemplate") as DataTemplate;
                }
                else if (((GardaViaMessageItemViewModel)item).Type == "3")
                {
                    if (((GardaViaMessageItemViewModel)item).IsSend)
                        return conainerElement.FindResource("fileMsgTemplate1") as DataTemplate;
                    else
                        return conainerElement.FindResource("fileMsgTemplate") as DataTemplate;
                }
                else
                    return null;
            }
            else
            {
                return null; 
            }
        }
    }
}
