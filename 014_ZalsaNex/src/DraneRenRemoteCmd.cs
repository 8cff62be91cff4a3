// DraneRenRemoteCmd / DraneRenRemoteCmdResult are the older names of the command and result
// enums: every DraneRen member stands in CapSureRemoteCmd / CapSureRemoteCmdResult.
global using DraneRenRemoteCmd = ZalsaNex.CapSureRemoteCmd;
global using DraneRenRemoteCmdResult = ZalsaNex.CapSureRemoteCmdResult;
