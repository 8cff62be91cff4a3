/*
 * Declares ten named command values, numbered 0 to 9 in listed order, so reordering them changes
 * their numbers.
 */
using System.Net.Sockets;

namespace ZalsaNex
{
    public enum ClearStethEventCommand
    {
        /// <summary>
        /// Being first, this member equals 0 and is the enum's default value.
        /// </summary>
        SetAudioInComboBoxEnabledNotifCmd,
        SetAudioOutComboBoxEnabledNotifCmd,
        SetStethImageNotifCmd,
        SetScopeBackgroundNotifCmd,
        SetEqStateNotifCmd,
        SetListenLabelNotifCmd,
        SetToolTipNotifCmd,
        SetImageVisibilityNotifCmd,
        SetGridVisibilityNotifCmd,
        SetItemBmpNotifCmd
    };
}
