/*
 * Declares delegate signatures for local events: a pulse with no data, screen payloads with and
 * without an origin id, and remote commands and command returns that carry most of SendComando's
 * string and integer fields.
 */
using Microsoft.Win32;
using SeeUp.Service;
using SeeUpServices;
using System;
using System.Management;
using System.Security.Principal;
using System.ServiceModel;
using System.ServiceProcess;

namespace SeeUp.Service
{
    public delegate void ReceivedPulsoLocal ();
    public delegate void ReceivedScreenRemotoLocal (ClassResolucao classResolucao, int idcadUserOrigem);
    public delegate void RecevieReturnScreenRemotoLocal (ClassResolucao classResolucao);
    public delegate void ReceviedComandoRemotoLocal (String nomeUserAdm, int idcadUserDestino, String comando, String valueStr, String valueStrAux, int value2, int value3);
    public delegate void ReceviedReturnComandoLocal(int idUserManager, int idcadUserDestino, String comando, String valueStr, String valueStrAux, int value2, int value3);
}
