-- The server's contracts database: one row a client, each with a database of its own (cliente.sql),
-- and the user that App.config names. Run as the database administrator: mariadb < see_assinatura.sql
CREATE DATABASE IF NOT EXISTS see_assinatura;
CREATE USER IF NOT EXISTS 'solrevo'@'localhost' IDENTIFIED BY 'solrevo';
GRANT ALL PRIVILEGES ON see_assinatura.* TO 'solrevo'@'localhost';
USE see_assinatura;

CREATE TABLE IF NOT EXISTS cad_cliente_contrato (
    id INT AUTO_INCREMENT PRIMARY KEY,
    email VARCHAR(150) NOT NULL UNIQUE,
    senha VARCHAR(100) NOT NULL,
    `database` VARCHAR(64) NOT NULL
);
