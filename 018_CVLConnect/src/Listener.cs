namespace CVLConnect
{
    /// <summary>
    /// One remote participant as it appears in the list; UserName is what the list column displays.
    /// </summary>
    class Listener
    {
        public string UserName { get; set; }
        public decimal UserID { get; set; }

        public Listener() { }

        public Listener (string username, decimal userid)
        {
            UserName = username;
            UserID = userid;
        }
    }
}
