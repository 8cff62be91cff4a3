/*
 * Defines the contract each server test meets: a log callback, a linked list row, an ID, a title
 * and a run taking proxy and timeout.
 */
using TeldaVik.TCP.Clients;
using System;
using System.Net.Sockets;

namespace SellaLin.ServerTests
{
    public interface IServerTest
    {
        Action<string> LogMethod { get; set; }
        CustomListItem UIElement { get; set; }
        int ID { get; set; }
        string Title { get; set; }
        AsyncConnectionResult Test(HTTPProxy proxy, int timeout);
    }
}
