namespace TeldaVik.TCP.Clients
{
    public enum AsyncConnectionResult { Canceled, Success, Fail }
    public delegate void AsyncConnectedCallback(AsyncConnectionResult cr);
    public delegate void AsyncHTTPResponseCallback(AsyncConnectionResult cr, byte[] data);
}
