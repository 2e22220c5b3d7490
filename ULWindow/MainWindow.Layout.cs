/*
 * Helpers for the window's controls. One tests whether a comma-separated string or an array holds
 * an item, ignoring case and surrounding spaces. The other checks the first enabled radio button
 * in a list.
 */
using System;
using System.Collections;
using System.Windows;
using System.Windows.Controls;
using Library;

namespace ULWindow
{
    public partial class ULWindow
    {
        /// <summary>
        /// Splits on commas only, and the array overload trims each piece, so "A, b" contains "B".
        /// </summary>
        bool ListContains(string the_list,string the_item)
        {
            return ListContains(the_list.Split(','),the_item);
        }

        bool ListContains(string[] the_list,string the_item)
        {
            bool found=false;
            string item=the_item.Trim();
            int k=the_list.Length;
            for (int i=0;i<k;i++)
            {
                if (string.Compare(the_list[i].Trim(),item,true)==0)
                {
                    found=true;
                    break;
                }
            }
            return found;
        }

        /// <summary>
        /// If no button in the list is enabled, nothing changes.
        /// </summary>
        void RadioSelectFirst(ArrayList control)
        {
            int k=control.Count;
            for (int i=0;i<k;i++)
            {
                RadioButton radio_button=(RadioButton)control[i];
                if (radio_button.IsEnabled)
                {
                    radio_button.IsChecked=true;
                    break;
                }
            }
        }
    }
}
