/*
 * Creates client tokens whose ID is a random GUID with a process-wide counter written into its
 * bytes at offset 0, plus an empty list of application endpoints.
 */
using System;
using System.Collections.Generic;

using ZalsaNex;

namespace sydeNia.Network.Tokens
{
    class ClientToken
    {
        #region Static
        static int uniquecounter = 0;
        #endregion Static
        #region Properties
        public Guid ID { get; set; }
        public List<ApplicationEndpoint> AppEndpoint { get; set; }
        #endregion Properties
        #region Constructors
        public ClientToken()
        {
            byte[] guid = Guid.NewGuid().ToByteArray();
            // The post-increment passes the old value, so the first token gets counter 0.
            ZalsaNex.Utilities.BytewiseHelper.InsertIntInByteArr(guid, uniquecounter++, 0);
            this.ID = new Guid(guid);
            this.AppEndpoint = new List<ApplicationEndpoint>();
        }
        #endregion Constructors
    }
}
