/*
 * Adds a process-wide certificate callback that returns true for every certificate, so
 * ServicePointManager HTTPS calls accept any server.
 */
using System.Net;

namespace DortaZa
{
    public static class WebCallSettings
    {
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static void IgnoreSslError()
        {
            ServicePointManager.ServerCertificateValidationCallback += (o, certificate, chain, errors) => true;
        }
    }
}
