using System.Collections.Generic;

namespace SeeUpServices
{
    /// <summary>
    /// Collects the messages and errors that ConexaoBanco reports.
    /// </summary>
    public static class ServiceGlobal
    {
        public static List<string> listaErrosConexaoBanco { get; set; } = new List<string>();
    }
}
