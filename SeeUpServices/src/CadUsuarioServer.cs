/*
 * Holds one registered device's fields as ConexaoBanco reads and writes them; the tests show a new
 * device listed with id_cadmanager_restrito 0.
 */
namespace SeeUpServices
{
    /// <summary>
    /// A registered device, one row of cad_usuario.
    /// </summary>
    public class CadUsuarioServer
    {
        public int id { get; set; }
        public string assinatura { get; set; }
        public string descricao { get; set; }
        public string nome { get; set; }
        public string senha { get; set; }
        public string datainstalacao { get; set; }
        public bool habilitado { get; set; }
        public int idcliente { get; set; }
        public string emailcliente { get; set; }
        public string senhacliente { get; set; }
        /// <summary>
        /// updateCadUsuarioIdRestritoDb stores a new value here, and the tests expect it to refuse
        /// a device object left at its defaults.
        /// </summary>
        public int id_cadmanager_restrito { get; set; }
    }
}
