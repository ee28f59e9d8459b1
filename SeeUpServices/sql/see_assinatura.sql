-- The tables that ConexaoBanco reads and writes in the database see_assinatura.

CREATE TABLE cad_cliente (
    id serial PRIMARY KEY,
    nome varchar,
    email varchar,
    senha varchar,
    cnpj_cpf varchar,
    data_contrato varchar,
    maximo_usuarios integer,
    maximo_computadores integer,
    database varchar,
    habilitado boolean
);

CREATE TABLE cad_usuario (
    id serial PRIMARY KEY,
    assinatura varchar,
    descricao varchar,
    nome varchar,
    senha varchar,
    data_instalacao varchar,
    id_cadcliente integer,
    email_cliente varchar,
    senha_cliente varchar,
    habilitado boolean NOT NULL DEFAULT true,
    id_cadmanager_restrito integer NOT NULL DEFAULT 0,
    bancoevento_nuvem boolean NOT NULL DEFAULT false
);

CREATE TABLE cad_usuario_manager (
    id serial PRIMARY KEY,
    nome varchar,
    senha varchar,
    id_cadcliente integer,
    email_cliente varchar,
    senha_cliente varchar,
    tipo_adm boolean,
    habilitado boolean,
    acesso_configuracao boolean,
    data_cadastro varchar
);
