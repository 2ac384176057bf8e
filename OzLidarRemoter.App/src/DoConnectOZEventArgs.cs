/*
 * Event data holding the connection string for a connect request.
 */
using System;

namespace OzLidarRemoter.App
{
    public class DoConnectOZEventArgs : EventArgs
    {
        public string OzConnectString
        {
            get;
            set;
        }
    }
}
