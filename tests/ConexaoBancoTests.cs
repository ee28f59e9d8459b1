/*
 * Integration tests that run ConexaoBanco's login, insert, update and listing methods against a
 * live PostgreSQL database. Each query goes through Call, which opens a fresh connection to
 * see_assinatura, runs one job and closes it in a finally block, so no test shares a connection
 * with another. Rows are created with Unique names and are not deleted afterwards, so rows from
 * earlier runs stay and the listing checks test membership only, never counts. Several tests chain
 * calls on one connection to check that a method leaves it usable for the next call.
 */
using System;
using System.Linq;
using Npgsql;
using SeeUpServices;
using Xunit;

namespace SeeUp.Tests
{
    /// <summary>
    /// Needs PostgreSQL on 127.0.0.1:5432 with the database see_assinatura, as .ci/run provides it.
    /// </summary>
    public class ConexaoBancoTests
    {
        /// <summary>
        /// Every ConexaoBanco here connects to this name, and InsertCliente stores it as each
        /// customer's database column.
        /// </summary>
        private const string Database = "see_assinatura";

        /// <summary>
        /// Fails the test if conecta returns false; the finally block closes the connection even
        /// when job throws, so a failing assertion inside job still releases it.
        /// </summary>
        private static T Call<T>(Func<ConexaoBanco, T> job)
        {
            ConexaoBanco banco = new ConexaoBanco();
            Assert.True(banco.conecta(Database));
            try
            {
                return job(banco);
            }
            finally
            {
                banco.fechar_conexao();
            }
        }

        /// <summary>
        /// Appends a Guid in format N, 32 hex digits without hyphens, so names, e-mails and
        /// signatures are new on every run; for example Unique("pc") gives "pc" followed by 32
        /// characters.
        /// </summary>
        private static string Unique(string prefix)
        {
            return prefix + Guid.NewGuid().ToString("N");
        }

        private static int Execute(string sql, params object[] values)
        {
            return Call(banco =>
            {
                NpgsqlCommand command = new NpgsqlCommand(sql, banco.Conexao);
                for (int i = 0; i < values.Length; i++)
                    command.Parameters.AddWithValue("p" + i, values[i]);
                return Convert.ToInt32(command.ExecuteScalar());
            });
        }

        /// <summary>
        /// Inserts a customer allowed 5 users and 10 computers, stores see_assinatura as its
        /// database and returns the id from the returning clause; habilitado is the flag the login
        /// and listing tests vary.
        /// </summary>
        private static int InsertCliente(string email, string senha, bool habilitado)
        {
            return Execute("insert into cad_cliente(nome,email,senha,cnpj_cpf,data_contrato,maximo_usuarios,maximo_computadores,database,habilitado) " +
                "values(@p0,@p1,@p2,'123','01/01/2026',5,10,@p3,@p4) returning id", "Cliente " + email, email, senha, Database, habilitado);
        }

        /// <summary>
        /// Registers the device through the method under test, so the returned object carries what
        /// insertCadUsuario filled in, such as id and senha.
        /// </summary>
        private static CadUsuarioServer InsertDispositivo(int idCliente, string assinatura)
        {
            return Call(banco => banco.insertCadUsuario(idCliente, assinatura, "senhaCliente", "descricao", Unique("pc")));
        }

        [Fact]
        public void ConectaOpensOnlyAnExistingDatabaseAndListsItsFailure()
        {
            // A fresh name makes sure the database does not exist and lets its message be told
            // apart from those other tests added.
            string missing = Unique("missing_");
            Assert.True(new ConexaoBanco().conecta(Database));
            Assert.False(new ConexaoBanco().conecta(""));
            Assert.False(new ConexaoBanco().conecta(missing));
            // The error list is static and is not cleared here, so the check searches for a
            // message starting with this prefix and the missing name instead of expecting a single
            // entry.
            Assert.Contains(ServiceGlobal.listaErrosConexaoBanco, m => m.StartsWith("ConexaoBanco conecta Erro: " + missing));
        }

        [Fact]
        public void ClienteLogsInOnlyWithItsPasswordAndTheManagerOnlyWhileEnabled()
        {
            string email = Unique("cliente@"), desabilitado = Unique("desabilitado@");
            int id = InsertCliente(email, "senha1", true);
            // This disabled customer shows that ValidaClienteBanco ignores habilitado while
            // ValidaClienteManager requires it to be true.
            InsertCliente(desabilitado, "senha2", false);

            CadClienteContrato cliente = Call(b => b.ValidaClienteBanco(email, "senha1"));
            Assert.Equal(id, cliente.id);
            // 10 is the maximo_computadores InsertCliente wrote, showing the row's columns are
            // mapped into the result.
            Assert.Equal(10, cliente.maximo_computadores);
            Assert.Equal(Database, cliente.database);
            Assert.Equal(id, Call(b => b.ValidaClienteManager(email, "senha1")).id);
            Assert.Null(Call(b => b.ValidaClienteBanco(email, "errada")));
            Assert.Null(Call(b => b.ValidaClienteManager(email, "errada")));
            // After a match the same connection still serves the next call.
            Assert.Equal(id, Call(b => { b.ValidaClienteBanco(email, "senha1"); b.ValidaClienteManager(email, "senha1"); return b.ValidaClienteBanco(email, "senha1"); }).id);

            Assert.NotNull(Call(b => b.ValidaClienteBanco(desabilitado, "senha2")));
            Assert.Null(Call(b => b.ValidaClienteManager(desabilitado, "senha2")));
        }

        [Fact]
        public void RegisteredDeviceLogsInWithTheInstallPassword()
        {
            int idCliente = InsertCliente(Unique("dispositivo@"), "s", true);
            CadUsuarioServer novo = InsertDispositivo(idCliente, Unique("assinatura"));
            Assert.True(novo.id > 0);
            // The returned senha is this fixed value, not one of the arguments InsertDispositivo
            // passes.
            Assert.Equal("<INSTALL_PASSWORD>", novo.senha);

            // Logs in with exactly what insertCadUsuario returned, including emailcliente, which
            // the test never sets itself.
            CadUsuarioServer logado = Call(b => b.ValidaUsuario(novo.id, novo.assinatura, novo.senha, idCliente, novo.emailcliente));
            Assert.Equal(novo.id, logado.id);
            Assert.True(logado.habilitado);
            Assert.Null(Call(b => b.ValidaUsuario(novo.id, novo.assinatura, "errada", idCliente, novo.emailcliente)));
            // Validating a new device twice on one connection checks that a successful
            // ValidaUsuario leaves the connection ready for another query.
            Assert.NotNull(Call(b =>
            {
                CadUsuarioServer outro = b.insertCadUsuario(idCliente, Unique("assinatura"), "senhaCliente", "descricao", Unique("pc"));
                b.ValidaUsuario(outro.id, outro.assinatura, outro.senha, idCliente, outro.emailcliente);
                return b.ValidaUsuario(outro.id, outro.assinatura, outro.senha, idCliente, outro.emailcliente);
            }));
        }

        [Fact]
        public void ManagerIsInsertedThenUpdatedAndLogsInOnlyWithTheNewPasswordWhileEnabled()
        {
            string nome = Unique("gerente");
            // idcliente 1, email c@x and senha_cliente sc are the values ValidaUsuarioManager
            // later checks together with name and password.
            CadUsuarioManager gerente = new CadUsuarioManager
            {
                nome = nome, senha = "antiga", idcliente = 1, email_cliente = "c@x", senha_cliente = "sc",
                habilitado = true, data_cadastro = "01/01/2026"
            };
            // With id 0 the method inserts a row; tipo_adm comes back false as sent.
            CadUsuarioManager inserido = Call(b => b.InsertUpdateCadUsuarioManager(gerente));
            Assert.True(inserido.id > 0);
            Assert.False(inserido.tipo_adm);

            // Setting the returned id makes the same method update that row instead of inserting
            // one, as the unchanged id below confirms.
            gerente.id = inserido.id;
            gerente.senha = "nova";
            gerente.tipo_adm = true;
            gerente.acesso_configuracao = true;
            CadUsuarioManager atualizado = Call(b => b.InsertUpdateCadUsuarioManager(gerente));
            Assert.Equal(inserido.id, atualizado.id);
            Assert.True(atualizado.tipo_adm && atualizado.acesso_configuracao);

            Assert.Equal(inserido.id, Call(b => b.ValidaUsuarioManager(nome, "nova", "c@x", "sc")).id);
            Assert.Null(Call(b => b.ValidaUsuarioManager(nome, "antiga", "c@x", "sc")));
            Assert.NotNull(Call(b => { b.ValidaUsuarioManager(nome, "nova", "c@x", "sc"); return b.ValidaUsuarioManager(nome, "nova", "c@x", "sc"); }));

            // Disabling the manager through the same update path makes an otherwise correct login
            // return null.
            gerente.habilitado = false;
            Call(b => b.InsertUpdateCadUsuarioManager(gerente));
            Assert.Null(Call(b => b.ValidaUsuarioManager(nome, "nova", "c@x", "sc")));
        }

        [Fact]
        public void ListedDeviceTakesANewRestrictedManager()
        {
            // A device for customer 1 created with no restricted manager, so its listed
            // id_cadmanager_restrito is 0.
            int id = InsertDispositivo(1, Unique("restrito")).id;
            CadUsuarioLista listado = Call(b => b.GetListaUsuariosServer()).Single(u => u.id == id);
            Assert.Equal(0, listado.id_cadmanager_restrito);

            listado.id_cadmanager_restrito = 77;
            // True means the row was changed; reading the listing back confirms that 77 was
            // stored.
            Assert.True(Call(b => b.updateCadUsuarioIdRestritoDb("admin", listado)));
            Assert.Equal(77, Call(b => b.GetListaUsuariosServer()).Single(u => u.id == id).id_cadmanager_restrito);
            // A CadUsuarioServer with id 0 matches no device, and the method reports this with
            // false.
            Assert.False(Call(b => b.updateCadUsuarioIdRestritoDb("admin", new CadUsuarioServer())));
        }

        [Fact]
        public void ListingsHoldEnabledCustomersAndDevicesAndEveryManager()
        {
            int clienteHabilitado = InsertCliente(Unique("lista@"), "s", true);
            int clienteDesabilitado = InsertCliente(Unique("lista@"), "s", false);
            int dispositivoHabilitado = InsertDispositivo(clienteHabilitado, Unique("lista")).id;
            int dispositivoDesabilitado = InsertDispositivo(clienteHabilitado, Unique("lista")).id;
            // Disables the second device with raw SQL; the returning clause gives Execute a scalar
            // to read.
            Execute("update cad_usuario set habilitado=false where id=@p0 returning id", dispositivoDesabilitado);
            // One enabled and one disabled manager, both sent with id 0 and so inserted anew.
            int[] gerentes = new[] { true, false }.Select(habilitado => Call(b => b.InsertUpdateCadUsuarioManager(
                new CadUsuarioManager { nome = Unique("g"), senha = "s", habilitado = habilitado })).id).ToArray();

            var clientes = Call(b => b.GetListaClientesServer()).Select(c => c.id).ToList();
            Assert.Contains(clienteHabilitado, clientes);
            Assert.DoesNotContain(clienteDesabilitado, clientes);
            var dispositivos = Call(b => b.GetListaUsuariosServer()).Select(u => u.id).ToList();
            Assert.Contains(dispositivoHabilitado, dispositivos);
            Assert.DoesNotContain(dispositivoDesabilitado, dispositivos);
            // GetListaUsuarioManager lists managers whatever their habilitado flag, so both ids
            // must appear.
            var listaGerentes = Call(b => b.GetListaUsuarioManager()).Select(m => m.id).ToList();
            Assert.All(gerentes, id => Assert.Contains(id, listaGerentes));
            // Calling all three listings on one connection before the last one checks that each
            // leaves the connection usable.
            Assert.Contains(clienteHabilitado, Call(b =>
            {
                b.GetListaClientesServer(); b.GetListaUsuarioManager(); b.GetListaUsuariosServer();
                return b.GetListaClientesServer();
            }).Select(c => c.id));
        }
    }
}
