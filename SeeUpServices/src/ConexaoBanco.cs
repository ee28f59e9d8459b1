/*
 * Wraps a single PostgreSQL connection (Npgsql) and runs the account reads and writes on the
 * cad_cliente, cad_usuario and cad_usuario_manager tables, mapping each result row into a model
 * object. A caller must call conecta before any query method. Most reads go through executaSQL,
 * which only builds a command on the shared connection and stores it in the public cmd field; the
 * caller method then adds parameters and executes it. Failures are caught, printed to the console
 * and appended as text to ServiceGlobal.listaErrosConexaoBanco, so callers see null, false, an id
 * of 0 or a shorter list rather than an exception. ValidaClienteBanco and ValidaUsuario close the
 * connection when nothing matches, so a later call needs a new conecta.
 */
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Diagnostics;
using System.Runtime.Serialization.Json;
using System.ServiceModel;
using Npgsql;

namespace SeeUpServices
{
    /// <summary>
    /// Each instance holds one connection and one current command in fields, so its methods work
    /// against that shared state one call at a time.
    /// </summary>
    public class ConexaoBanco
    {
        /// <summary>
        /// Set by conecta and read by every query method. It stays null until conecta succeeds with
        /// a non-empty database name.
        /// </summary>
        private NpgsqlConnection conexao = null;
        private NpgsqlDataReader dataReader = null;
        /// <summary>
        /// Replaced on every executaSQL call. A method that uses it must add its parameters and
        /// execute before any other executaSQL call on the same instance.
        /// </summary>
        public NpgsqlCommand cmd = null;

        /// <summary>
        /// These five values are joined into the Npgsql connection string in conecta. Only the
        /// database name can change per call.
        /// </summary>
        private string server = "127.0.0.1";
        private string database = "see_assinatura";
        private string porta = "5432";
        private string user = "postgres";
        private string password = "<DB_PASSWORD>";

        /// <summary>
        /// Opens a new connection to the named database and reports whether it opened. An empty or
        /// null name returns false without touching conexao, so the previous connection, if any,
        /// stays in use.
        /// </summary>
        public bool conecta(string database)
        {
            bool ret = true;
            try
            {
                if (!string.IsNullOrEmpty(database))
                {
                    // Keeps the last requested database name in the field. The connection string
                    // below uses the parameter, which holds the same value.
                    this.database = database;
                    conexao = new NpgsqlConnection("Server=" + server + ";Port=" + porta + "; User Id =" + user + ";Password=" + password + ";Database=" + database);
                    conexao.Open();
                }
                else
                {
                    ret = false;
                }
            }
            catch (Exception ex)
            {
                // Any failure while building or opening the connection ends here. Only the stack
                // trace is logged, not the exception message.
                System.Console.WriteLine("ConexaoBanco Erro ao conectar no banco: " + ex.StackTrace);
                ServiceGlobal.listaErrosConexaoBanco.Add("ConexaoBanco conecta Erro: " + database + " - " + ex.StackTrace);
                ret = false;
            }
            return ret;
        }

        /// <summary>
        /// Builds the command but does not run it. The callers run it through cmd.ExecuteReader,
        /// after adding any parameters.
        /// </summary>
        public void executaSQL(string sql)
        {
            try
            {
                // The command is bound to whatever conexao holds now, so conecta has to run first
                // for the command to be usable.
                cmd = new NpgsqlCommand(sql, conexao);
            }
            catch (Exception ex)
            {
                System.Console.WriteLine("ConexaoBanco Erro executeSQL" + ex);
                ServiceGlobal.listaErrosConexaoBanco.Add("ConexaoBanco executaSQL Erro: " + ex.StackTrace);
            }
        }

        /// <summary>
        /// Closes the current connection. If conexao is null, the resulting exception is caught and
        /// logged, so this call never throws.
        /// </summary>
        public void fechar_conexao()
        {
            try
            {
                conexao.Close();
            }
            catch (Exception ex)
            {
                System.Console.WriteLine("ConexaoBanco Erro fechando conexão: " + ex);
                ServiceGlobal.listaErrosConexaoBanco.Add("ConexaoBanco fechar_conexao Erro: " + ex.StackTrace);
            }
        }

        /// <summary>
        /// Exposes the connection so other code can build its own commands on it or replace it.
        /// Setting it bypasses conecta.
        /// </summary>
        public NpgsqlConnection Conexao
        {
            get { return conexao; }
            set { conexao = value; }
        }

        /// <summary>
        /// Inserts a manager user or updates an existing one, then returns the row the database
        /// sends back through RETURNING *. It returns null for a null argument, when no row comes
        /// back, or on any exception.
        /// </summary>
        public CadUsuarioManager InsertUpdateCadUsuarioManager(CadUsuarioManager cadUsuarioManager)
        {
            string sqlInsertUpdate = null;
            int idCadUsuarioManager = 0;
            CadUsuarioManager cadUsuarioManagerResult = null;
            try
            {
                if (cadUsuarioManager != null)
                {
                    // A positive id is checked against the table first. A zero or negative id
                    // skips the check and always leads to an insert.
                    if (cadUsuarioManager.id > 0)
                    {
                        // The id is an int, so only digits (and a minus sign) can enter the SQL
                        // text here.
                        string sqlCheckIdCadUsuarioManager = "select id from cad_usuario_manager where id = " + cadUsuarioManager.id;
                        System.Console.WriteLine("ConexaoBanco InsertUpdateCadUsuarioManager sqlCheckIdCadUsuarioManager: " + sqlCheckIdCadUsuarioManager);
                        // The check query is added to the shared error list as well as the
                        // console, so that list records ordinary activity and not only errors.
                        ServiceGlobal.listaErrosConexaoBanco.Add("ConexaoBanco InsertUpdateCadUsuarioManager sqlCheckIdCadUsuarioManager: " + sqlCheckIdCadUsuarioManager);
                        this.executaSQL(sqlCheckIdCadUsuarioManager);
                        NpgsqlDataReader dataReaderCheckManager = this.cmd.ExecuteReader();
                        if (dataReaderCheckManager.HasRows)
                        {
                            while (dataReaderCheckManager.Read())
                            {
                                // Example: a request with id 7 whose row exists gives
                                // idCadUsuarioManager = 7 and leads to the update. If row 7 is
                                // missing, the value stays 0 and the request becomes an insert
                                // with a new database-generated id.
                                idCadUsuarioManager = Convert.ToInt32(dataReaderCheckManager["id"]);
                                System.Console.WriteLine("ConexaoBanco InsertUpdateCadUsuarioManager : " + idCadUsuarioManager);
                                break;
                            }
                        }
                        // The reader must be closed before the insert or update below runs on the
                        // same connection, because Npgsql allows only one open reader per
                        // connection.
                        dataReaderCheckManager.Close();
                    }
                    else
                    {
                        idCadUsuarioManager = 0;
                    }
                    if (idCadUsuarioManager == 0)
                    {
                        // Text columns go in as parameters. idcliente and the three bool flags are
                        // written into the SQL text as their C# string forms, for example True or
                        // False, which PostgreSQL reads as boolean literals.
                        sqlInsertUpdate = "Insert Into cad_usuario_manager(nome,senha,id_cadcliente,email_cliente,senha_cliente,tipo_adm,habilitado,acesso_configuracao,data_cadastro) values" +
                          "(@nome,@senha," + cadUsuarioManager.idcliente + ",@email_cliente," +
                          "@senha_cliente," + cadUsuarioManager.tipo_adm + ", " + cadUsuarioManager.habilitado + "," + cadUsuarioManager.acesso_configuracao +
                          ",@data_cadastro)  RETURNING *";
                        System.Console.WriteLine("ConexaoBanco InsertUpdateCadUsuarioManager sqlInsert SQL: " + sqlInsertUpdate);
                    }
                    else if (idCadUsuarioManager > 0 && idCadUsuarioManager == cadUsuarioManager.id)
                    {
                        // An update changes only the password and the three flags. nome,
                        // email_cliente, senha_cliente and data_cadastro keep their stored values.
                        sqlInsertUpdate = "Update cad_usuario_manager Set senha=@senha,tipo_adm=" + cadUsuarioManager.tipo_adm +
                         ", habilitado=" + cadUsuarioManager.habilitado + ", acesso_configuracao=" + cadUsuarioManager.acesso_configuracao + " where id=" + idCadUsuarioManager + " RETURNING *";
                        System.Console.WriteLine("ConexaoBanco InsertUpdateCadUsuarioManager sqlUpdate SQL: " + sqlInsertUpdate);
                    }
                    NpgsqlCommand cmdInsert = new NpgsqlCommand(sqlInsertUpdate, this.Conexao);
                    // @senha appears in both statements, so it is always added. A null password is
                    // stored as an empty string.
                    cmdInsert.Parameters.AddWithValue("@senha", cadUsuarioManager.senha ?? "");
                    // The remaining parameters exist only in the INSERT text, so they are added
                    // only on that branch.
                    if (idCadUsuarioManager == 0)
                    {
                        cmdInsert.Parameters.AddWithValue("@nome", cadUsuarioManager.nome ?? "");
                        cmdInsert.Parameters.AddWithValue("@email_cliente", cadUsuarioManager.email_cliente ?? "");
                        cmdInsert.Parameters.AddWithValue("@senha_cliente", cadUsuarioManager.senha_cliente ?? "");
                        cmdInsert.Parameters.AddWithValue("@data_cadastro", cadUsuarioManager.data_cadastro ?? "");
                    }
                    // RETURNING * makes the write return the stored row, so the result holds the
                    // database's id and the values as saved.
                    NpgsqlDataReader dataReaderInsert = cmdInsert.ExecuteReader();
                    if (dataReaderInsert.HasRows)
                    {
                        while (dataReaderInsert.Read())
                        {
                            cadUsuarioManagerResult = new CadUsuarioManager();
                            cadUsuarioManagerResult.id = Convert.ToInt32(dataReaderInsert["id"]);
                            cadUsuarioManagerResult.nome = dataReaderInsert["nome"].ToString();
                            cadUsuarioManagerResult.senha = dataReaderInsert["senha"].ToString();
                            cadUsuarioManagerResult.idcliente = Convert.ToInt32(dataReaderInsert["id_cadcliente"]);
                            cadUsuarioManagerResult.email_cliente = dataReaderInsert["email_cliente"].ToString();
                            cadUsuarioManagerResult.senha_cliente = dataReaderInsert["senha_cliente"].ToString();
                            // Direct casts require these columns to be boolean and non-null. Any
                            // other value throws and the method returns through the catch.
                            cadUsuarioManagerResult.tipo_adm = (bool)(dataReaderInsert["tipo_adm"]);
                            cadUsuarioManagerResult.habilitado = (bool)(dataReaderInsert["habilitado"]);
                            cadUsuarioManagerResult.acesso_configuracao = (bool)(dataReaderInsert["acesso_configuracao"]);
                            cadUsuarioManagerResult.data_cadastro = dataReaderInsert["data_cadastro"].ToString();
                            break;
                        }
                    }
                    dataReaderInsert.Close();
                    // A successful write is logged with the database name taken from the open
                    // connection.
                    ServiceGlobal.listaErrosConexaoBanco.Add("ConexaoBanco InsertUpdateCadUsuarioManager database: " +
                        Conexao.Database + " sqlInsertUpdate: " + sqlInsertUpdate);
                }
            }
            catch (Exception ex)
            {
                System.Console.WriteLine("ConexaoBanco InsertUpdateUtilInformacao Erro: " + ex.Message);
                ServiceGlobal.listaErrosConexaoBanco.Add("ConexaoBanco InsertUpdateCadUsuarioManager Erro: " + ex.Message +
                   " erroTrace: " + ex.StackTrace + "sqlInsertUpdate: " + sqlInsertUpdate);
                // The result may already be partly filled if a column read failed after the object
                // was created, or null if the failure came earlier.
                return cadUsuarioManagerResult;
            }
            return cadUsuarioManagerResult;
        }

        /// <summary>
        /// Registers a device user for a client and returns the stored row. The installation
        /// password is a fixed constant, and the install time comes from the local clock.
        /// </summary>
        public CadUsuarioServer insertCadUsuario(int id_cadCliente, string assinatura_cliente, string senha_cliente, string descricao_dispositivo, string nome_dispositivo)
        {
            string sqlInsert = null;
            CadUsuarioServer cadUsuarioInsert = null;
            try
            {
                // Formatted as day/month/year hour:minute and written into the SQL text as a
                // quoted string, so the column has to accept that format.
                string dataAtual = DateTime.Now.ToString("dd/MM/yyyy HH:mm");
                string senhaInstacao = "<INSTALL_PASSWORD>";
                // The @assinatura parameter is used twice, so email_cliente receives the same
                // value as assinatura. id_cadCliente is an int placed directly in the text.
                sqlInsert = "Insert Into cad_usuario(assinatura,descricao,nome,senha, data_instalacao,id_cadcliente,email_cliente,senha_cliente) " +
                    "values(@assinatura,@descricao, @nome," +
                    " @senha, '" + dataAtual + "'," + id_cadCliente + ", @assinatura,@senha_cliente) RETURNING *";

                System.Console.WriteLine("ConexaoBanco SQLInsert SQL: " + sqlInsert);
                ServiceGlobal.listaErrosConexaoBanco.Add("ConexaoBanco insertCadUsuario sqlInsert: " + sqlInsert);
                NpgsqlCommand cmdInsert = new NpgsqlCommand(sqlInsert, this.Conexao);
                cmdInsert.Parameters.AddWithValue("@assinatura", assinatura_cliente ?? "");
                cmdInsert.Parameters.AddWithValue("@descricao", descricao_dispositivo ?? "");
                cmdInsert.Parameters.AddWithValue("@nome", nome_dispositivo ?? "");
                cmdInsert.Parameters.AddWithValue("@senha", senhaInstacao);
                cmdInsert.Parameters.AddWithValue("@senha_cliente", senha_cliente ?? "");
                // The single returned row, if any, is mapped below. No row leaves the result null.
                NpgsqlDataReader dataReaderInsert = cmdInsert.ExecuteReader();
                if (dataReaderInsert.HasRows)
                {
                    while (dataReaderInsert.Read())
                    {
                        cadUsuarioInsert = new CadUsuarioServer();
                        cadUsuarioInsert.id = Convert.ToInt32(dataReaderInsert["id"]);
                        cadUsuarioInsert.assinatura = dataReaderInsert["assinatura"].ToString();
                        cadUsuarioInsert.descricao = dataReaderInsert["descricao"].ToString();
                        cadUsuarioInsert.nome = dataReaderInsert["nome"].ToString();
                        cadUsuarioInsert.senha = dataReaderInsert["senha"].ToString();
                        cadUsuarioInsert.datainstalacao = dataReaderInsert["data_instalacao"].ToString();
                        cadUsuarioInsert.idcliente = Convert.ToInt32(dataReaderInsert["id_cadcliente"]);
                        cadUsuarioInsert.emailcliente = dataReaderInsert["email_cliente"].ToString();
                        cadUsuarioInsert.senhacliente = dataReaderInsert["senha_cliente"].ToString();
                        break;
                    }
                }
                dataReaderInsert.Close();
            }
            catch (Exception ex)
            {
                // On failure the method still returns an object: id 0, an empty assinatura, and
                // the exception message in nome. Callers can tell failure apart by the id of 0.
                System.Console.WriteLine("ConexaoBanco Erro insertCadUsuario: " + ex.StackTrace);
                cadUsuarioInsert = new CadUsuarioServer();
                cadUsuarioInsert.id = 0;
                cadUsuarioInsert.assinatura = "";
                cadUsuarioInsert.nome = "Retorno Erro InsertCadUsuario: " + ex.Message;
                // The stack trace is added twice to this entry. The exception message is carried
                // only in nome.
                ServiceGlobal.listaErrosConexaoBanco.Add("ConexaoBanco insertCadUsuario sqlInsert: " + sqlInsert +
                    " Erro: " + ex.StackTrace + " trace: " + ex.StackTrace);
            }
            return cadUsuarioInsert;
        }

        /// <summary>
        /// Sets id_cadmanager_restrito on one cad_usuario row. It returns true only when at least
        /// one row was changed; a null argument, an id of 0 or below, a missing row or an exception
        /// all give false.
        /// </summary>
        public bool updateCadUsuarioIdRestritoDb(string solicitanteAdm, CadUsuarioServer cadUsuarioLista)
        {
            bool ret = false;
            string sqlUpdate = null;
            try
            {
                if (cadUsuarioLista != null && cadUsuarioLista.id > 0)
                {
                    // Both values are parameters, and the using block below disposes the command
                    // after it runs.
                    sqlUpdate = "UPDATE cad_usuario SET id_cadmanager_restrito=@novoIdCadManagerRestrito WHERE id=@idcadUsuario";
                    System.Console.WriteLine("ConexaoBanco updateCadUsuarioIdRestrito sqlUpdate SQL: " + sqlUpdate);

                    using (NpgsqlCommand cmdUpdate = new NpgsqlCommand(sqlUpdate, this.conexao))
                    {
                        cmdUpdate.Parameters.AddWithValue("@novoIdCadManagerRestrito", cadUsuarioLista.id_cadmanager_restrito);
                        cmdUpdate.Parameters.AddWithValue("@idcadUsuario", cadUsuarioLista.id);
                        int rowsAffected = cmdUpdate.ExecuteNonQuery();
                        ret = rowsAffected > 0;
                    }
                    // solicitanteAdm is used only in this log entry. It has no effect on the
                    // update.
                    ServiceGlobal.listaErrosConexaoBanco.Add("ConexaoBanco updateCadUsuarioIdRestrito solicitanteAdm: " + solicitanteAdm +
                        " database: " + Conexao.Database + " sqlInsertUpdate: " + sqlUpdate);
                }
            }
            catch (Exception ex)
            {
                System.Console.WriteLine("ConexaoBanco updateCadUsuarioIdRestrito Erro: " + ex.Message);
                ServiceGlobal.listaErrosConexaoBanco.Add("ConexaoBanco updateCadUsuarioIdRestrito Erro: " + ex.Message +
                   " erroTrace: " + ex.StackTrace + "sqlInsertUpdate: " + sqlUpdate);
                return ret;
            }
            return ret;
        }

        /// <summary>
        /// Looks up a client by email and password and returns the first match. Unlike
        /// ValidaClienteManager, it does not filter on habilitado, so disabled clients match too.
        /// </summary>
        public CadClienteContrato ValidaClienteBanco(string emailCliente, string senhaCliente)
        {
            CadClienteContrato cadClienteValida = null;
            try
            {
                string sqlCadCliente = "select * from cad_cliente where email=@email and senha=@senha";
                System.Console.WriteLine("ConexaoBanco ValidaClienteBanco sqlCadCliente: " + sqlCadCliente);
                // executaSQL stores the new command in cmd, and the parameters are then added to
                // that same command before it runs.
                this.executaSQL(sqlCadCliente);
                this.cmd.Parameters.AddWithValue("@email", emailCliente ?? "");
                this.cmd.Parameters.AddWithValue("@senha", senhaCliente ?? "");
                NpgsqlDataReader dataReader = this.cmd.ExecuteReader();
                if (dataReader.HasRows)
                {
                    while (dataReader.Read())
                    {
                        cadClienteValida = new CadClienteContrato();
                        cadClienteValida.id = Convert.ToInt32(dataReader["id"]);
                        cadClienteValida.nome = dataReader["nome"].ToString();
                        cadClienteValida.email = dataReader["email"].ToString();
                        cadClienteValida.senha = dataReader["senha"].ToString();
                        cadClienteValida.cnpj_cpf = dataReader["cnpj_cpf"].ToString();
                        cadClienteValida.data_contrato = dataReader["data_contrato"].ToString();
                        // Convert.ToInt32 on a NULL column throws InvalidCastException. That ends
                        // in the catch and returns the object filled up to that column.
                        cadClienteValida.maximo_usuarios = Convert.ToInt32(dataReader["maximo_usuarios"]);
                        cadClienteValida.maximo_computadores = Convert.ToInt32(dataReader["maximo_computadores"]);
                        cadClienteValida.database = dataReader["database"].ToString();
                        break;
                    }
                }
                else
                {
                    // A failed login closes the connection before returning null, so the caller
                    // must call conecta again before any other query. A successful match leaves
                    // the connection open.
                    fechar_conexao();
                    return cadClienteValida;
                }
                dataReader.Close();
            }
            catch (Exception ex)
            {
                System.Console.WriteLine("ConexaoBanco ValidaClienteBanco Erro: " + ex);
                ServiceGlobal.listaErrosConexaoBanco.Add("ConexaoBanco ValidaClienteBanco Erro: " + ex.StackTrace);
                return cadClienteValida;
            }
            return cadClienteValida;
        }

        /// <summary>
        /// Checks a device user by client id, user id, signature, password and client email, and
        /// returns the matching row only if it is enabled. No match closes the connection and
        /// returns null.
        /// </summary>
        public CadUsuarioServer ValidaUsuario(int idcadusuario, string assinatura, string senha, int idcadcliente, 
            string email_cliente)
        {
            CadUsuarioServer cadUsuario = null;
            string sqlCadUsuario = null;
            try
            {
                // The two int ids are placed in the SQL text. The three strings go in as
                // parameters, with null sent as an empty string.
                sqlCadUsuario = "select * from cad_usuario where id_cadcliente=" + idcadcliente + " " +
                    "and id=" + idcadusuario + " and assinatura=@assinatura and senha=@senha " +
                    "and email_cliente=@email_cliente and habilitado=true";
                System.Console.WriteLine("ConexaoBanco ConesultaUsuarioBanco sqlCadUsuario: " + sqlCadUsuario);
                this.executaSQL(sqlCadUsuario);
                this.cmd.Parameters.AddWithValue("@assinatura", assinatura ?? "");
                this.cmd.Parameters.AddWithValue("@senha", senha ?? "");
                this.cmd.Parameters.AddWithValue("@email_cliente", email_cliente ?? "");
                NpgsqlDataReader dataReader = this.cmd.ExecuteReader();
                if (dataReader.HasRows)
                {
                    while (dataReader.Read())
                    {
                        cadUsuario = new CadUsuarioServer();
                        cadUsuario.id = Convert.ToInt32(dataReader["id"]);
                        cadUsuario.assinatura = dataReader["assinatura"].ToString();
                        cadUsuario.descricao = dataReader["descricao"].ToString();
                        cadUsuario.nome = dataReader["nome"].ToString();
                        cadUsuario.senha = dataReader["senha"].ToString();
                        cadUsuario.datainstalacao = dataReader["data_instalacao"].ToString();
                        // The direct bool cast and the later Convert.ToInt32 require non-null
                        // columns. A NULL id_cadmanager_restrito throws, and the catch returns the
                        // object built so far.
                        cadUsuario.habilitado = (bool)(dataReader["habilitado"]);
                        cadUsuario.idcliente = Convert.ToInt32(dataReader["id_cadcliente"]);
                        cadUsuario.emailcliente = dataReader["email_cliente"].ToString();
                        cadUsuario.id_cadmanager_restrito = Convert.ToInt32(dataReader["id_cadmanager_restrito"]);
                        break;
                    }
                }
                else
                {
                    System.Console.WriteLine("ConexaoBanco ConesultaUsuarioBanco drCadUsuario.HasRows: Nenhum usuario encontrado");
                    // Same rule as in ValidaClienteBanco: after a miss the connection is closed
                    // and must be reopened with conecta.
                    fechar_conexao();
                    return cadUsuario;
                }
                dataReader.Close();
            }
            catch (Exception ex)
            {
                System.Console.WriteLine("ConexaoBanco ValidaUsuario Erro: " + ex);
                ServiceGlobal.listaErrosConexaoBanco.Add("ConexaoBanco ValidaUsuario Erro: " + ex.StackTrace);
                return cadUsuario;
            }
            return cadUsuario;
        }

        /// <summary>
        /// Client login limited to enabled rows. When nothing matches, it returns null but leaves
        /// the connection open, unlike ValidaClienteBanco.
        /// </summary>
        public CadClienteContrato ValidaClienteManager(string email_cliente, string senha_cliente)
        {
            CadClienteContrato cadCliente = null;
            try
            {
                string sqlCadUsuario = "select * from cad_cliente where email=@email and senha=@senha and habilitado=true";
                System.Console.WriteLine("ConexaoBanco ConesultaUsuarioAdmBanco sqlCadUsuario: " + sqlCadUsuario);
                this.executaSQL(sqlCadUsuario);
                this.cmd.Parameters.AddWithValue("@email", email_cliente ?? "");
                this.cmd.Parameters.AddWithValue("@senha", senha_cliente ?? "");
                NpgsqlDataReader dataReader = this.cmd.ExecuteReader();
                if (dataReader.HasRows)
                {
                    while (dataReader.Read())
                    {
                        cadCliente = new CadClienteContrato();
                        cadCliente.id = Convert.ToInt32(dataReader["id"]);
                        cadCliente.nome = dataReader["nome"].ToString();
                        cadCliente.cnpj_cpf = dataReader["cnpj_cpf"].ToString();
                        cadCliente.data_contrato = dataReader["data_contrato"].ToString();
                        cadCliente.email = dataReader["email"].ToString();
                        cadCliente.senha = dataReader["senha"].ToString();
                        cadCliente.maximo_usuarios = Convert.ToInt32(dataReader["maximo_usuarios"]);
                        cadCliente.maximo_computadores = Convert.ToInt32(dataReader["maximo_computadores"]);
                        cadCliente.database = dataReader["database"].ToString();
                        break;
                    }
                }
                // The reader is closed on both the match and the no-match path, so the connection
                // can take the next command.
                dataReader.Close();
            }
            catch (Exception ex)
            {
                System.Console.WriteLine("ConexaoBanco ValidaClienteManager Erro: " + ex);
                ServiceGlobal.listaErrosConexaoBanco.Add("ConexaoBanco ValidaClienteManager Erro: " + ex.StackTrace);
                return cadCliente;
            }
            return cadCliente;
        }

        /// <summary>
        /// Manager login: all four values must match an enabled cad_usuario_manager row. Returns
        /// the first such row or null.
        /// </summary>
        public CadUsuarioManager ValidaUsuarioManager(string nome_usuario, string senha, string email_cliente, string senha_cliente)
        {
            CadUsuarioManager cadUsuarioManager = null;
            try
            {
                string sqlCadUsuario = "select * from cad_usuario_manager where nome=@nome and senha=@senha " +
                    "and email_cliente=@email_cliente and senha_cliente=@senha_cliente and habilitado=true";
                System.Console.WriteLine("ConexaoBanco ValidaUsuarioManager sqlCadUsuario: " + sqlCadUsuario);
                this.executaSQL(sqlCadUsuario);
                this.cmd.Parameters.AddWithValue("@nome", nome_usuario ?? "");
                this.cmd.Parameters.AddWithValue("@senha", senha ?? "");
                this.cmd.Parameters.AddWithValue("@email_cliente", email_cliente ?? "");
                this.cmd.Parameters.AddWithValue("@senha_cliente", senha_cliente ?? "");
                NpgsqlDataReader dataReader = this.cmd.ExecuteReader();
                if (dataReader.HasRows)
                {
                    while (dataReader.Read())
                    {
                        cadUsuarioManager = new CadUsuarioManager();
                        cadUsuarioManager.id = Convert.ToInt32(dataReader["id"]);
                        cadUsuarioManager.nome = dataReader["nome"].ToString();
                        cadUsuarioManager.senha = dataReader["senha"].ToString();
                        cadUsuarioManager.idcliente = Convert.ToInt32(dataReader["id_cadcliente"]);
                        cadUsuarioManager.email_cliente = dataReader["email_cliente"].ToString();
                        cadUsuarioManager.senha_cliente = dataReader["senha_cliente"].ToString();
                        // The three flags are cast straight to bool, so a NULL in any of them ends
                        // in the catch with a partly filled object.
                        cadUsuarioManager.tipo_adm = (bool)(dataReader["tipo_adm"]);
                        cadUsuarioManager.habilitado = (bool)(dataReader["habilitado"]);
                        cadUsuarioManager.acesso_configuracao = (bool)(dataReader["acesso_configuracao"]);
                        cadUsuarioManager.data_cadastro = dataReader["data_cadastro"].ToString();
                        break;
                    }
                }
                dataReader.Close();
            }
            catch (Exception ex)
            {
                System.Console.WriteLine("ConexaoBanco ValidaUsuarioManager Erro: " + ex);
                ServiceGlobal.listaErrosConexaoBanco.Add("ConexaoBanco ValidaUsuarioManager Erro: " + ex.StackTrace);
                return cadUsuarioManager;
            }
            return cadUsuarioManager;
        }

        /// <summary>
        /// Returns every enabled client as a list. The list is created before the query, so the
        /// result is never null: an empty list means no rows or a failure before the first row.
        /// </summary>
        public List<CadClienteContrato> GetListaClientesServer()
        {
            CadClienteContrato cadCliente = null;
            List<CadClienteContrato> cadClienteList = new List<CadClienteContrato>();
            try
            {
                string sqlCadUsuario = "select * from cad_cliente where habilitado=true";
                System.Console.WriteLine("ConexaoBanco GetListaClientesServer sqlCadUsuario: " + sqlCadUsuario);
                this.executaSQL(sqlCadUsuario);
                NpgsqlDataReader dataReader = this.cmd.ExecuteReader();
                if (dataReader.HasRows)
                {
                    while (dataReader.Read())
                    {
                        // A new object per row keeps each list entry separate. cnpj_cpf is not
                        // read here, so those entries leave it unset.
                        cadCliente = new CadClienteContrato();
                        cadCliente.id = Convert.ToInt32(dataReader["id"]);
                        cadCliente.nome = dataReader["nome"].ToString();
                        cadCliente.email = dataReader["email"].ToString();
                        cadCliente.senha = dataReader["senha"].ToString();
                        cadCliente.data_contrato = dataReader["data_contrato"].ToString();
                        cadCliente.maximo_usuarios = Convert.ToInt32(dataReader["maximo_usuarios"]);
                        cadCliente.maximo_computadores = Convert.ToInt32(dataReader["maximo_computadores"]);
                        cadCliente.database = dataReader["database"].ToString();
                        cadClienteList.Add(cadCliente);
                    }
                }
                dataReader.Close();

            }
            catch (Exception ex)
            {
                // A failure midway through the rows returns the clients read before it, with no
                // sign that the list is incomplete except the logged entry.
                System.Console.WriteLine("ConexaoBanco GetListaClientesServer Erro: " + ex.Message);
                ServiceGlobal.listaErrosConexaoBanco.Add("ConexaoBanco GetListaClientesServer Erro: " + ex.StackTrace);
            }
            return cadClienteList;
        }

        /// <summary>
        /// Returns all manager users, both enabled and disabled, since the query has no habilitado
        /// filter.
        /// </summary>
        public List<CadUsuarioManager> GetListaUsuarioManager()
        {
            CadUsuarioManager cadUsuarioManager = null;
            List<CadUsuarioManager> cadUsuarioManagerList = new List<CadUsuarioManager>();
            try
            {
                string sqlCadUsuario = "select * from cad_usuario_manager";
                System.Console.WriteLine("ConexaoBanco GetListaUsuarioManager sqlCadUsuario: " + sqlCadUsuario);
                this.executaSQL(sqlCadUsuario);
                NpgsqlDataReader dataReader = this.cmd.ExecuteReader();
                if (dataReader.HasRows)
                {
                    while (dataReader.Read())
                    {
                        cadUsuarioManager = new CadUsuarioManager();
                        cadUsuarioManager.id = Convert.ToInt32(dataReader["id"]);
                        cadUsuarioManager.nome = dataReader["nome"].ToString();
                        cadUsuarioManager.senha = dataReader["senha"].ToString();
                        cadUsuarioManager.idcliente = Convert.ToInt32(dataReader["id_cadcliente"]);
                        cadUsuarioManager.email_cliente = dataReader["email_cliente"].ToString();
                        cadUsuarioManager.senha_cliente = dataReader["senha_cliente"].ToString();
                        cadUsuarioManager.tipo_adm = (bool)(dataReader["tipo_adm"]);
                        cadUsuarioManager.habilitado = (bool)(dataReader["habilitado"]);
                        cadUsuarioManager.acesso_configuracao = (bool)(dataReader["acesso_configuracao"]);
                        cadUsuarioManager.data_cadastro = dataReader["data_cadastro"].ToString();
                        // Every row is added, with the same bool and int conversion rules as in
                        // ValidaUsuarioManager. A failing row stops the loop and keeps the earlier
                        // rows.
                        cadUsuarioManagerList.Add(cadUsuarioManager);
                    }
                }
                dataReader.Close();
            }
            catch (Exception ex)
            {
                System.Console.WriteLine("ConexaoBanco GetListaUsuarioManager Erro: " + ex.Message);
                ServiceGlobal.listaErrosConexaoBanco.Add("ConexaoBanco GetListaUsuarioManager Erro: " + ex.StackTrace);
            }
            return cadUsuarioManagerList;
        }

        /// <summary>
        /// Returns every enabled device user. Unlike the login queries, it also maps the restricted
        /// manager id and the bancoevento_nuvem flag.
        /// </summary>
        public List<CadUsuarioLista> GetListaUsuariosServer()
        {
            CadUsuarioLista cadUsuario = null;
            List<CadUsuarioLista> cadUsuarioList = new List<CadUsuarioLista>();
            try
            {
                string sqlCadUsuario = "select * from cad_usuario where habilitado=true";
                System.Console.WriteLine("ConexaoBanco ConesultaUsuarioBanco sqlCadUsuario: " + sqlCadUsuario);
                this.executaSQL(sqlCadUsuario);
                NpgsqlDataReader dataReader = this.cmd.ExecuteReader();
                if (dataReader.HasRows)
                {
                    while (dataReader.Read())
                    {
                        cadUsuario = new CadUsuarioLista();
                        cadUsuario.id = Convert.ToInt32(dataReader["id"]);
                        cadUsuario.assinatura = dataReader["assinatura"].ToString();
                        cadUsuario.descricao = dataReader["descricao"].ToString();
                        cadUsuario.nome = dataReader["nome"].ToString();
                        cadUsuario.senha = dataReader["senha"].ToString();
                        // A NULL in id_cadmanager_restrito or bancoevento_nuvem throws here. The
                        // catch then returns the users already added, and the row being read is
                        // dropped.
                        cadUsuario.id_cadmanager_restrito = Convert.ToInt32(dataReader["id_cadmanager_restrito"]);
                        cadUsuario.datainstalacao = dataReader["data_instalacao"].ToString();
                        cadUsuario.idcliente = Convert.ToInt32(dataReader["id_cadcliente"]);
                        cadUsuario.emailcliente = dataReader["email_cliente"].ToString();
                        cadUsuario.senhacliente = dataReader["senha_cliente"].ToString();
                        cadUsuario.bancoevento_nuvem = (bool)(dataReader["bancoevento_nuvem"]);
                        cadUsuarioList.Add(cadUsuario);
                    }
                }
                dataReader.Close();

            }
            catch (Exception ex)
            {
                // Only the message reaches the console, and only the stack trace reaches the
                // shared list. The partial list is still returned below.
                System.Console.WriteLine("ConexaoBanco GetListaUsuariosServer Erro: " + ex.Message);
                ServiceGlobal.listaErrosConexaoBanco.Add("ConexaoBanco GetListaUsuariosServer Erro: " + ex.StackTrace);
            }
            return cadUsuarioList;
        }

    }
}
