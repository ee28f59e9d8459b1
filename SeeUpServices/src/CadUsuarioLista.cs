namespace SeeUpServices
{
    /// <summary>
    /// A device as listed by GetListaUsuariosServer.
    /// </summary>
    public class CadUsuarioLista : CadUsuarioServer
    {
        public bool bancoevento_nuvem { get; set; }
    }
}
