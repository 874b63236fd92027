-- The tests' client database beside see_assinatura; run as the administrator from the checkout's
-- root, after SolreVo/sql/see_assinatura.sql. The tests replace the rows of both databases.
CREATE DATABASE IF NOT EXISTS cliente_teste;
GRANT ALL PRIVILEGES ON cliente_teste.* TO 'solrevo'@'localhost';
USE cliente_teste;
SOURCE SolreVo/sql/cliente.sql;
