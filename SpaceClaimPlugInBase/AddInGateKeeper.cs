/*
 * Tracks open scopes in a counter shared by all instances: construction increments it, Dispose
 * decrements it, and Busy is true while any remains.
 */
using System;
using System.Threading;

namespace SpaceClaimPlugInBase
{
    public class AddInGateKeeper : IDisposable
    {
        private static long busy = 0;

        public AddInGateKeeper()
        {
            Interlocked.Increment(ref busy);
        }

        public void Dispose()
        {
            Interlocked.Decrement(ref busy);
        }

        public static bool Busy
        {
            get { return busy != 0; }
        }
    }
}
