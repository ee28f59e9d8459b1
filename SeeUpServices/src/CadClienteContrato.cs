namespace SeeUpServices
{
    /// <summary>
    /// A customer and its contract, one row of cad_cliente.
    /// </summary>
    public class CadClienteContrato
    {
        public int id { get; set; }
        public string nome { get; set; }
        public string email { get; set; }
        public string senha { get; set; }
        public string cnpj_cpf { get; set; }
        public string data_contrato { get; set; }
        public int maximo_usuarios { get; set; }
        public int maximo_computadores { get; set; }
        public string database { get; set; }
    }
}
