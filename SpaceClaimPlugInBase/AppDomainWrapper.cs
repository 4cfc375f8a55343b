/*
 * Ties an AppDomain to a using scope, so disposing the wrapper unloads the domain given to the
 * constructor.
 */
using System;

namespace SpaceClaimPlugInBase
{
    public class AppDomainWrapper : IDisposable
    {
        private AppDomain appDomain;

        public AppDomainWrapper(AppDomain appDomain)
        {
            this.appDomain = appDomain;
        }

        public void Dispose()
        {
            AppDomain.Unload(appDomain);
        }
    }
}
