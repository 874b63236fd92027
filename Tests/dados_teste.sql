DELETE FROM see_assinatura.cad_cliente_contrato;
DELETE FROM cliente_teste.cad_usuario_manager;
DELETE FROM cliente_teste.cad_usuario;
INSERT INTO see_assinatura.cad_cliente_contrato (id, email, senha, `database`) VALUES (1, 'cliente@teste', 'senhaCliente', 'cliente_teste');
INSERT INTO cliente_teste.cad_usuario_manager (id, idcliente, nome, senha, email_cliente, senha_cliente, habilitado, tipo_adm, acesso_configuracao)
    VALUES (1, 1, 'gerente', 'senhaGerente', 'cliente@teste', 'senhaCliente', TRUE, 1, TRUE);
INSERT INTO cliente_teste.cad_usuario (id, idcliente, assinatura, senha, nome, descricao, emailcliente, senhacliente)
    VALUES (1, 1, 'cliente@teste', '<DEVICE_DEFAULT_PASSWORD>', 'caixa1', 'Caixa 1', 'cliente@teste', 'senhaCliente'),
           (2, 1, 'cliente@teste', '<DEVICE_DEFAULT_PASSWORD>', 'caixa2', 'Caixa 2', 'cliente@teste', 'senhaCliente');
