/*
 * Plain data holder for two settable strings, with no validation.
 */
namespace SeeUpUpdate
{
    public sealed class IpServerGlobal
    {
        /// <summary>
        /// Unset properties stay null until assigned.
        /// </summary>
        public string ipglobalprimario { get; set; }
        public string ipglobalsecundario { get; set; }
    }
}
