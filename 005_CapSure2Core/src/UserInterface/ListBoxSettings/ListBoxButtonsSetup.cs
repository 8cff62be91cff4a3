/*
 * Keeps one shared, ordered collection of list-box buttons, created on first access through
 * Instance, and lets callers refill it or shift one button a single step. Buttons to move are
 * found by Name, not by reference. Each refill, and each move that actually changes the order,
 * raises the change event with the live collection.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Controls.Primitives;

namespace CapSure2.Core.UserInterface.ListBoxSettings
{
    /// <summary>
    /// List of buttons
    /// </summary>
    public class ListBoxButtonsSetup
    {
        public event ListBoxButtonsSetupChangeDelegate OnListBoxButtonsSetupChangeEvent = null;

        private static ListBoxButtonsSetup _instance = null;
        private ObservableCollection<ButtonBase> lstAvailableButtons = null;


        public static ListBoxButtonsSetup Instance
        {
            get
            {
                if(_instance == null)
                {
                    _instance = new ListBoxButtonsSetup();
                }

                return _instance;
            }
        }

        public ObservableCollection<ButtonBase> ListAllButtons
        {
            get { return lstAvailableButtons; }
            // Swapping in a new collection raises no event; later moves then work on the new
            // collection.
            set { lstAvailableButtons = value; }
        }

        protected ListBoxButtonsSetup()
        {
            lstAvailableButtons = new ObservableCollection<ButtonBase>();
        }

        /// <summary>
        /// Initialize with default list of buttons
        /// </summary>
        public void InitDefault(IList<ButtonBase> btnList)
        {
            // Clears before copying, so the result holds just btnList's items in its order, and
            // the event fires even when btnList is empty.
            lstAvailableButtons.Clear();
            foreach (ButtonBase btn in btnList)
            {
                lstAvailableButtons.Add(btn);
            }
            

            FireChangeEvent();

        }


        /// <summary>
        /// Move down a button in list
        /// </summary>
        public void ButtonMoveDown(ButtonBase btn)
        {
            // SingleOrDefault throws if two buttons share the name and gives null if none match;
            // null then fails the Contains check below.
            ButtonBase buttonElement =
                lstAvailableButtons.Where(b => b.Name == btn.Name).SingleOrDefault();

            if(!lstAvailableButtons.Contains(buttonElement))
            {
                throw new ArgumentException("Not found in the list");
            }

            int nIndex = lstAvailableButtons.IndexOf(buttonElement);

            // Swaps with the next item by moving it in front, e.g. nIndex 2 of 5: the item at 3
            // goes to 2, putting btn at 3. The last item stays and nothing fires.
            if( nIndex < lstAvailableButtons.Count - 1)
            {
                ButtonBase t = lstAvailableButtons[nIndex + 1];
                lstAvailableButtons.RemoveAt(nIndex + 1);
                lstAvailableButtons.Insert(nIndex, t);


                FireChangeEvent();

            }


            return;
        }

        /// <summary>
        /// Move up a button in list
        /// </summary>
        public void ButtonMoveUp(ButtonBase btn)
        {
            ButtonBase buttonElement =
                lstAvailableButtons.Where(b => b.Name == btn.Name).SingleOrDefault();

            if (!lstAvailableButtons.Contains(buttonElement))
            {
                throw new ArgumentException("Not found in the list");
            }

            int nIndex = lstAvailableButtons.IndexOf(buttonElement);

            // E.g. nIndex 2: the item at 1 is removed and reinserted at 2, so btn ends at 1. The
            // first item stays put.
            if (nIndex > 0)
            {
                ButtonBase t = lstAvailableButtons[nIndex - 1];
                lstAvailableButtons.RemoveAt(nIndex - 1);
                lstAvailableButtons.Insert(nIndex, t);


                FireChangeEvent();
            }


            return;
        }


        protected void FireChangeEvent()
        {
            if(OnListBoxButtonsSetupChangeEvent != null)
            {
                // Handlers get the collection itself, not a copy.
                OnListBoxButtonsSetupChangeEvent(this, lstAvailableButtons);
            }
        }


    }
}
