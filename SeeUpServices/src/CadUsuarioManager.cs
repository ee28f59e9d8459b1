namespace SeeUpServices
{
    /// <summary>
    /// A manager account of a customer, one row of cad_usuario_manager.
    /// </summary>
    public class CadUsuarioManager
    {
        public int id { get; set; }
        public string nome { get; set; }
        public string senha { get; set; }
        public int idcliente { get; set; }
        public string email_cliente { get; set; }
        public string senha_cliente { get; set; }
        public bool tipo_adm { get; set; }
        public bool habilitado { get; set; }
        public bool acesso_configuracao { get; set; }
        public string data_cadastro { get; set; }
    }
}
