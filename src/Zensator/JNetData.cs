using System;

namespace Zensator
{
    /// <summary>
    /// Base of the data that is sent to and kept from the server.
    /// </summary>
    [Serializable]
    public class JNetData
    {
    }
}
