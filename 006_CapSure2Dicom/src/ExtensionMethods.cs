/*
 * Adds a Refresh extension that makes a WPF element's dispatcher process pending rendering work
 * before the call returns.
 */
using CyteBex;
using CapSure.Common.Core.Commands;
using System;
using System.Windows;
using System.Windows.Controls;
using RenviVex;
using Dicom;
using System.ComponentModel.Composition;
using CapSure2.Core;
using CapSure2.Core.Log;
using System.Windows.Threading;

namespace CapSure2.Dicom
{
    public static class ExtensionMethods
    {
        private static Action EmptyDelegate = delegate() { };

        public static void Refresh(this UIElement uiElement)
        {
            // Invoke blocks until the empty delegate runs at Render priority, so queued work of
            // higher priority is processed first.
            uiElement.Dispatcher.Invoke(DispatcherPriority.Render, EmptyDelegate);
        }
    }
}
