-- Stand-in for SQL Server on PostgreSQL: the back-office (Retaguarda) tables and stored procedures the service
-- uses, in schema dbo, with the columns of the entity classes (numeric(18,0) for decimal, timestamp(3) for
-- datetime, uuid for uniqueidentifier). Text columns compare case-insensitively, as under SQL Server's default
-- collation. Idempotent: setup-db.sh applies it on every start; existing tables and rows are kept. No sample rows.

SET client_min_messages = warning;
CREATE SCHEMA IF NOT EXISTS dbo;
CREATE COLLATION IF NOT EXISTS dbo.ci_as (provider = icu, locale = 'und-u-ks-level2', deterministic = false);

CREATE TABLE IF NOT EXISTS dbo.endpoint (
    endpoint                numeric(18,0) NOT NULL,
    nome_resumido           varchar COLLATE dbo.ci_as,
    email_problema          varchar COLLATE dbo.ci_as,
    ativo                   varchar(1) COLLATE dbo.ci_as,
    formulario_origem       numeric(18,0),
    tab_master_origem       numeric(18,0),
    reg_master_origem       numeric(18,0),
    reg_log_inclusao        numeric(18,0),
    CONSTRAINT pk_endpoint PRIMARY KEY (endpoint)
);

-- Identity columns are numeric(18,0) as in SQL Server, fed by a sequence.
CREATE SEQUENCE IF NOT EXISTS dbo.endpoint_autenticacao_sync_token_seq;
CREATE TABLE IF NOT EXISTS dbo.endpoint_autenticacao_sync_token (
    endpoint_autenticacao_sync_token numeric(18,0) NOT NULL DEFAULT nextval('dbo.endpoint_autenticacao_sync_token_seq'),
    endpoint                numeric(18,0) NOT NULL,
    token                   varchar(100) COLLATE dbo.ci_as NOT NULL,
    identificador_endpoint  varchar(100) COLLATE dbo.ci_as,
    status                  varchar(1) COLLATE dbo.ci_as NOT NULL DEFAULT 'P',
    data_criacao            timestamp(3) NOT NULL DEFAULT LOCALTIMESTAMP(3),
    data_utilizacao         timestamp(3),
    data_inutilizacao       timestamp(3),
    formulario_origem       numeric(18,0),
    tab_master_origem       numeric(18,0),
    reg_master_origem       numeric(18,0),
    reg_log_inclusao        numeric(18,0),
    CONSTRAINT pk_endpoint_autenticacao_sync_token PRIMARY KEY (endpoint_autenticacao_sync_token),
    CONSTRAINT fk_endpoint_autenticacao_sync_token_endpoint FOREIGN KEY (endpoint) REFERENCES dbo.endpoint (endpoint)
);
ALTER SEQUENCE dbo.endpoint_autenticacao_sync_token_seq OWNED BY dbo.endpoint_autenticacao_sync_token.endpoint_autenticacao_sync_token;

CREATE TABLE IF NOT EXISTS dbo.endpoint_status_replicacoes (
    endpoint_status_replicacao              numeric(18,0),
    endpoint                                numeric(18,0) NOT NULL,
    erro_upload                             varchar COLLATE dbo.ci_as,
    data_ultima_conexao_sucesso_upload      timestamp(3),
    data_ultima_conexao_sucesso_download    timestamp(3),
    registro_erro_download                  numeric(18,0),
    registro_erro_upload                    numeric(18,0),
    data_ultima_execucao_operacao_upload    timestamp(3),
    data_ultima_execucao_operacao_download  timestamp(3),
    erro_download                           varchar COLLATE dbo.ci_as,
    data_ultimo_processamento_upload        timestamp(3),
    data_ultimo_processamento_upload_sucesso timestamp(3),
    erro_processamento_upload               varchar COLLATE dbo.ci_as,
    registro_erro_processamento_upload      numeric(18,0),
    guid                                    uuid DEFAULT gen_random_uuid(),
    formulario_origem                       numeric(18,0),
    tab_master_origem                       numeric(18,0),
    reg_master_origem                       numeric(18,0),
    reg_log_inclusao                        numeric(18,0),
    CONSTRAINT pk_endpoint_status_replicacoes PRIMARY KEY (endpoint),
    CONSTRAINT fk_endpoint_status_replicacoes_endpoint FOREIGN KEY (endpoint) REFERENCES dbo.endpoint (endpoint)
);

-- REGISTRO is the endpoint's own record number, sent with UploadXml: the key is (REGISTRO, ENDPOINT).
CREATE TABLE IF NOT EXISTS dbo.erpm_upload (
    registro        numeric(18,0) NOT NULL,
    data_hora       timestamp(3) NOT NULL DEFAULT LOCALTIMESTAMP(3),
    banco_de_dados  varchar COLLATE dbo.ci_as,
    conteudo        varchar COLLATE dbo.ci_as,
    importado       varchar(1) COLLATE dbo.ci_as DEFAULT 'N',
    guid            uuid NOT NULL DEFAULT gen_random_uuid(),
    data_importado  timestamp(3),
    host_name       varchar COLLATE dbo.ci_as,
    aplication      varchar COLLATE dbo.ci_as,
    endpoint        numeric(18,0) NOT NULL,
    CONSTRAINT pk_erpm_upload PRIMARY KEY (registro, endpoint),
    CONSTRAINT fk_erpm_upload_endpoint FOREIGN KEY (endpoint) REFERENCES dbo.endpoint (endpoint)
);

CREATE SEQUENCE IF NOT EXISTS dbo.erpm_download_registro_seq;
CREATE TABLE IF NOT EXISTS dbo.erpm_download (
    registro            numeric(18,0) NOT NULL DEFAULT nextval('dbo.erpm_download_registro_seq'),
    data_hora           timestamp(3) NOT NULL DEFAULT LOCALTIMESTAMP(3),
    banco_de_dados      varchar COLLATE dbo.ci_as,
    origem              varchar COLLATE dbo.ci_as,
    destino             varchar COLLATE dbo.ci_as,
    conteudo            varchar COLLATE dbo.ci_as,
    enviado             varchar(1) COLLATE dbo.ci_as DEFAULT 'N',
    aplicacao           varchar COLLATE dbo.ci_as,
    maquina             varchar COLLATE dbo.ci_as,
    usuario             varchar COLLATE dbo.ci_as,
    guid                uuid NOT NULL DEFAULT gen_random_uuid(),
    data_enviado        timestamp(3),
    objeto_db_insercao  varchar COLLATE dbo.ci_as,
    endpoint            numeric(18,0),
    CONSTRAINT pk_erpm_download PRIMARY KEY (registro),
    CONSTRAINT fk_erpm_download_endpoint FOREIGN KEY (endpoint) REFERENCES dbo.endpoint (endpoint)
);
ALTER SEQUENCE dbo.erpm_download_registro_seq OWNED BY dbo.erpm_download.registro;

-- Stored procedures. A parameter @X of the SQL Server procedure is p_x here; output parameters are INOUT.

-- An upload from an endpoint, pending import; a re-sent (REGISTRO, ENDPOINT) is left as it is.
CREATE OR REPLACE PROCEDURE dbo.usp_ins_erpm_upload(p_registro numeric, p_endpoint numeric, p_xml_transacao text)
LANGUAGE plpgsql AS $$
BEGIN
    INSERT INTO dbo.erpm_upload (registro, endpoint, data_hora, conteudo, importado, guid)
    VALUES (p_registro, p_endpoint, LOCALTIMESTAMP(3), p_xml_transacao, 'N', gen_random_uuid())
    ON CONFLICT (registro, endpoint) DO NOTHING;
END $$;

-- The endpoint's oldest download not yet sent, else both NULL.
CREATE OR REPLACE PROCEDURE dbo.usp_sel_erpm_download(p_endpoint numeric, INOUT p_xml text, INOUT p_registro numeric)
LANGUAGE plpgsql AS $$
BEGIN
    p_xml := NULL;
    p_registro := NULL;
    SELECT d.conteudo, d.registro INTO p_xml, p_registro
    FROM dbo.erpm_download d
    WHERE d.endpoint = p_endpoint AND d.enviado = 'N'
    ORDER BY d.registro
    LIMIT 1;
END $$;

-- A download delivered to its endpoint.
CREATE OR REPLACE PROCEDURE dbo.usp_upd_erpm_download(p_registro numeric)
LANGUAGE plpgsql AS $$
BEGIN
    UPDATE dbo.erpm_download SET enviado = 'S', data_enviado = LOCALTIMESTAMP(3) WHERE registro = p_registro;
END $$;

-- The outcome of an endpoint's last upload ('U') or download ('D') exchange; a NULL error is a success.
CREATE OR REPLACE PROCEDURE dbo.usp_upd_endpoint_status_replicacoes_atualizaerro(p_endpoint numeric, p_erro text, p_registro numeric, p_operacao text)
LANGUAGE plpgsql AS $$
BEGIN
    INSERT INTO dbo.endpoint_status_replicacoes (endpoint) VALUES (p_endpoint) ON CONFLICT (endpoint) DO NOTHING;
    IF upper(p_operacao) = 'U' THEN
        UPDATE dbo.endpoint_status_replicacoes SET
            data_ultima_execucao_operacao_upload = LOCALTIMESTAMP(3),
            data_ultima_conexao_sucesso_upload = CASE WHEN p_erro IS NULL THEN LOCALTIMESTAMP(3) ELSE data_ultima_conexao_sucesso_upload END,
            erro_upload = p_erro,
            registro_erro_upload = CASE WHEN p_erro IS NULL THEN NULL ELSE p_registro END
        WHERE endpoint = p_endpoint;
    ELSIF upper(p_operacao) = 'D' THEN
        UPDATE dbo.endpoint_status_replicacoes SET
            data_ultima_execucao_operacao_download = LOCALTIMESTAMP(3),
            data_ultima_conexao_sucesso_download = CASE WHEN p_erro IS NULL THEN LOCALTIMESTAMP(3) ELSE data_ultima_conexao_sucesso_download END,
            erro_download = p_erro,
            registro_erro_download = CASE WHEN p_erro IS NULL THEN NULL ELSE p_registro END
        WHERE endpoint = p_endpoint;
    END IF;
END $$;

-- The outcome of processing an endpoint's uploads; a NULL error is a success.
CREATE OR REPLACE PROCEDURE dbo.usp_upd_endpoint_status_replicacoes_atualizaerro_processamento(p_endpoint numeric, p_erro text, p_registro numeric)
LANGUAGE plpgsql AS $$
BEGIN
    INSERT INTO dbo.endpoint_status_replicacoes (endpoint) VALUES (p_endpoint) ON CONFLICT (endpoint) DO NOTHING;
    UPDATE dbo.endpoint_status_replicacoes SET
        data_ultimo_processamento_upload = LOCALTIMESTAMP(3),
        data_ultimo_processamento_upload_sucesso = CASE WHEN p_erro IS NULL THEN LOCALTIMESTAMP(3) ELSE data_ultimo_processamento_upload_sucesso END,
        erro_processamento_upload = p_erro,
        registro_erro_processamento_upload = CASE WHEN p_erro IS NULL THEN NULL ELSE p_registro END
    WHERE endpoint = p_endpoint;
END $$;

-- SQL Server's OBJECT_ID and SYS.IDENTITY_COLUMNS, for the identity column lookup of Utilitarios.XmlToSQL: an identity
-- column here is one fed by a sequence.
CREATE SCHEMA IF NOT EXISTS sys;
CREATE OR REPLACE FUNCTION dbo.object_id(nome text) RETURNS oid LANGUAGE sql STABLE AS $$ SELECT to_regclass(lower(nome))::oid $$;
CREATE OR REPLACE VIEW sys.identity_columns AS
    SELECT a.attname::text AS name, a.attrelid AS object_id FROM pg_attribute a
    JOIN pg_attrdef d ON d.adrelid = a.attrelid AND d.adnum = a.attnum WHERE pg_get_expr(d.adbin, d.adrelid) LIKE 'nextval(%';
