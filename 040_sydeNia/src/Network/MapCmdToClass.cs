using System;
using System.Collections.Generic;
using System.Reflection;

using ZalsaNex;

namespace sydeNia.Network
{
    /// <summary>
    /// Command id -> name of the ZalsaNex message class that carries it (LocalClient_WS_SSL_CRM
    /// builds the type from the name). Filled from the message classes themselves: each one sets
    /// its CommandId in its constructor.
    /// </summary>
    static class MapCmdToClass
    {
        public static Dictionary<CapSureRemoteCmd, string> Map = BuildMap();

        private static Dictionary<CapSureRemoteCmd, string> BuildMap()
        {
            Dictionary<CapSureRemoteCmd, string> map = new Dictionary<CapSureRemoteCmd, string>();
            Type setEpType = typeof(SetApplicationEndpointReq);
            foreach (Type t in setEpType.Assembly.GetExportedTypes())
            {
                PropertyInfo piCmd = t.GetProperty("CommandId", typeof(CapSureRemoteCmd));
                if (t.Namespace != setEpType.Namespace || t.IsAbstract || t.IsGenericType || piCmd == null || t.GetConstructor(Type.EmptyTypes) == null)
                    continue;
                try
                {
                    CapSureRemoteCmd cmd = (CapSureRemoteCmd)piCmd.GetValue(Activator.CreateInstance(t));
                    if (!map.ContainsKey(cmd))
                        map.Add(cmd, t.Name);
                }
                catch
                {
                }
            }
            return map;
        }
    }
}
