namespace SeeUpServices
{
    /// <summary>
    /// Carried by IServiceLocal.SendScreenRemotoStreamSync and the screen delegates; it must stay
    /// serializable by WCF.
    /// </summary>
    public class ClassResolucao
    {
    }
}
