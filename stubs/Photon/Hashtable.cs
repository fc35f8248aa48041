// Stand-in for Photon's ExitGames.Client.Photon.Hashtable, written from the calls in src/; not
// Photon's code.
using System.Collections.Generic;

namespace ExitGames.Client.Photon
{
    /// <summary>
    /// The key/value table Photon uses for custom properties.
    /// </summary>
    public class Hashtable : Dictionary<object, object>
    {
        public Hashtable()
        {
        }

        public Hashtable(IDictionary<object, object> other) : base(other)
        {
        }
    }
}
