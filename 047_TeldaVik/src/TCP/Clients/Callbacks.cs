/*
 * Result codes and callback delegates through which asynchronous connects and HTTP responses
 * report their outcome.
 */
namespace TeldaVik.TCP.Clients
{
    public enum AsyncConnectionResult { Canceled, Success, Fail, Pending, Timedout, Inconclusive }
    public delegate void AsyncConnectedCallback(AsyncConnectionResult cr);
    public delegate void AsyncHTTPResponseCallback(AsyncConnectionResult cr, byte[] data);
}
