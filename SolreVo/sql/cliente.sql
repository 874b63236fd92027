-- The tables of one client's database, whose name is the client's cad_cliente_contrato.database:
-- mariadb NOME < cliente.sql
CREATE TABLE IF NOT EXISTS cad_usuario (
    id INT AUTO_INCREMENT PRIMARY KEY,
    idcliente INT NOT NULL,
    assinatura VARCHAR(150) NOT NULL,
    senha VARCHAR(100) NOT NULL,
    nome VARCHAR(100),
    descricao VARCHAR(255),
    emailcliente VARCHAR(150),
    senhacliente VARCHAR(100),
    datainstalacao DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP,
    id_cadmanager_restrito INT NOT NULL DEFAULT 0,
    bancoevento_nuvem BOOLEAN NOT NULL DEFAULT FALSE
);

CREATE TABLE IF NOT EXISTS cad_usuario_manager (
    id INT AUTO_INCREMENT PRIMARY KEY,
    idcliente INT NOT NULL,
    nome VARCHAR(100) NOT NULL,
    senha VARCHAR(100) NOT NULL,
    email_cliente VARCHAR(150),
    senha_cliente VARCHAR(100),
    habilitado BOOLEAN NOT NULL DEFAULT TRUE,
    tipo_adm INT NOT NULL DEFAULT 0,
    acesso_configuracao BOOLEAN NOT NULL DEFAULT FALSE,
    data_cadastro DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP
);
