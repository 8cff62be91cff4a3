/*
 * Offers a static handler with the routed click signature that can be attached to a button's Click
 * event; its body performs no action.
 */
using System.Windows;
using CapSure2.Core.SettingsPersistence;
using CapSure2.Core.Log;
using CapSure2.Core.Session;
using System.Windows.Controls;




namespace CapSure2.Core.UserInterface.ListBoxSettings
{
    public class UtilForButtonClickEvents
    {
        
        public static void m_restoreBtn_Click(object sender, RoutedEventArgs e)
        {
        }
        
        
    }
}
