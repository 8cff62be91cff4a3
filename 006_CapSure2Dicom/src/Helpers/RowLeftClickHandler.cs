/*
 * Lets a DataGrid call a method on its DataContext when the left mouse button is released over a
 * selected row. Setting the attached MethodName property on a grid builds a handler that hooks
 * each row's MouseLeftButtonUp as the grid loads the row and unhooks it on unload. The method is
 * found by name through reflection at click time and is passed the clicked DataGridRow.
 */
using System;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Helpers
{
    public sealed class RowLeftClickHandler : FrameworkElement
    {
        public static readonly DependencyProperty MethodNameProperty =
            DependencyProperty.RegisterAttached("MethodName", typeof(string),
            typeof(RowLeftClickHandler), new PropertyMetadata(
                new PropertyChangedCallback((o, e) =>
                {
                    DataGrid dataGrid = o as DataGrid;
                    if (dataGrid != null)
                        new RowLeftClickHandler(dataGrid);
                })));

        public RowLeftClickHandler(DataGrid dataGrid)
        {
            // Ignores rows that are not selected. DataContext must be non-null, and the named
            // method must be public, not overloaded, and take one parameter that accepts the row.
            // Otherwise the lookup or Invoke throws, and an unknown name raises
            // MissingMethodException.
            MouseButtonEventHandler handler = delegate(object sender, MouseButtonEventArgs args)
                {
                    DataGridRow row = sender as DataGridRow;
                    if (row != null && row.IsSelected)
                    {
                        string methodName = GetMethodName(dataGrid);
                        Type parentDataContextType = dataGrid.DataContext.GetType();
                        MethodInfo mi = parentDataContextType.GetMethod(methodName);

                        if (mi == null)
                            throw new MissingMethodException(methodName);

                        mi.Invoke(dataGrid.DataContext, new object[] { sender });
                    }
                };

            // Subscribing on load and removing on unload stops rows that are loaded again from
            // collecting duplicate subscriptions.
            dataGrid.LoadingRow += delegate(object s, DataGridRowEventArgs e)
            {
                e.Row.MouseLeftButtonUp += handler;
            };

            dataGrid.UnloadingRow += delegate(object s, DataGridRowEventArgs e)
            {
                e.Row.MouseLeftButtonUp -= handler;
            };
        }

        public static string GetMethodName(DataGrid dataGrid)
        {
            return (string)dataGrid.GetValue(MethodNameProperty);
        }
        public static void SetMethodName(DataGrid dataGrid, string value)
        {
            dataGrid.SetValue(MethodNameProperty, value);
        }
    }
}
