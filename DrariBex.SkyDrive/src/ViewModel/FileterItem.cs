/*
 * Builds a tree of filter entries from a FilterRecord and its nested items. The constructor
 * recurses once per child record. A record with a blank filterType becomes a non-hit entry whose
 * title gets a trailing colon. Under titles containing the sharer-grouping text, the children are
 * put in title order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DrariBex.Core.Data;
using System.Windows;

namespace DrariBex.SkyDrive.ViewModel
{
    public class FileterItem
    {
        public bool IsHit
        {
            get;
            set;
        }
        public string Title
        {
            get;
            set;
        }

        public string FilterType
        {
            get;
            set;
        }

        public List<FileterItem> Items
        {
            get;
            set;
        }

        public FileterItem(FilterRecord record)
        {
          
            // With a null record, the result is a hit with null Title, FilterType and Items.
            IsHit = true;
            if (record != null)
            {
                this.Title = record.title;
                this.FilterType = record.filterType;
                if (string.IsNullOrWhiteSpace(FilterType))
                {
                    this.IsHit = false;
                    this.Title += ":";
                }
                if (record.items!=null && record.items.Length!=0)
                {
                    // Items stays null when the record has no child records, so consumers must
                    // test it for null as well as for emptiness.
                    Items = new List<FileterItem>();

                    foreach (FilterRecord item in record.items)
                    {
                        Items.Add(new FileterItem(item));
                    }
                }

                //处理分享人按 字母顺序排列
                if (this.Title != null && this.Title.Contains("按分享人分类"))
                {
                    if (this.Items != null && this.Items.Count != 0)
                    {
                        // Only the direct children are reordered, using the default string
                        // comparer on Title. This runs after any colon has been appended, which
                        // does not affect the Contains test.
                        List<FileterItem> sortedfileterlist = new List<FileterItem>(from item in this.Items orderby item.Title select item);

                        this.Items = sortedfileterlist;
                    }
                }
            }
        }
    }
}
