/*
 * Database helpers for the service: they build SQL Server connection strings from arguments or
 * from a Nini XML configuration section, test a connection, and turn an XML transaction document
 * into T-SQL. Both XmlToSQL overloads parse the same way: table name, command type, key column
 * list and rows. For each row they produce either a DELETE or an update-then-insert batch driven
 * by @ROWCOUNT. One overload runs all rows in a single SqlTransaction and throws on bad input; the
 * other only returns the generated texts with a success flag and message. Both rely on
 * getNomeCampoIdentity and QuoteIdentifier.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using Nini.Config;

namespace SharedWindowsServicesUtilities
{
	class Utilitarios
	{
		/// <summary>
		/// Testa Conexão com o SQL Server
		/// </summary>
		/// <param name="InstanceName">Nome da Instância</param>
		/// <param name="WindowsAuthentication">Se utiliza o Modo de Autenticação de Segurança Integrada</param>
		/// <param name="User">Nome de Usuário do SQL Server</param>
		/// <param name="Password">Senha de Usuário SQL Server</param>
		/// <param name="Catalog">Base de dados</param>
		/// <returns></returns>
		public static Tuple<bool, string> TestaConexaoSQLServer(string InstanceName, bool WindowsAuthentication, string User, string Password, string Catalog)
		{
			bool retorno = false; //se OK ou não
			string mensagem = ""; //Mensagem de erro (se houver)

			string strConn;
			//Se for WindowsAuthentication
			if (WindowsAuthentication)
			{
				// Integrated security: no user name or password goes into the string.
				strConn = new SqlConnectionStringBuilder { DataSource = InstanceName, InitialCatalog = Catalog, IntegratedSecurity = true }.ConnectionString;
			}
			else //modo de autenticação do SQL Server
			{
				// SQL Server authentication with the given user and password.
				strConn = new SqlConnectionStringBuilder { DataSource = InstanceName, InitialCatalog = Catalog, UserID = User, Password = Password }.ConnectionString;
			}

			using (SqlConnection conn = new SqlConnection(strConn))
			{
				// Only Open is attempted. A failure is returned as text rather than thrown, so
				// callers get (false, message) or (true, "").
				try
				{
					conn.Open();
					retorno = true;
				}
				catch (Exception ex)
				{
					//Conexão Falhou
					retorno = false;
					mensagem = ex.Message;
				}
			}

			return new Tuple<bool, string>(retorno, mensagem);
		}
		/// <summary>
		/// Retorna SqlConnection de acordo com uma seção da configuração do Serviço
		/// </summary>
		/// <param name="CurrentServiceConfig">Configuração do Serviço</param>
		/// <param name="NomeSecao">Nome da Seção de configuração do SQl Server para ser usada como referência</param>
		/// <returns></returns>
		public static SqlConnection GetSQLConnectionConfig(XmlConfigSource CurrentServiceConfig, string NomeSecao)
		{
			// The connection is returned unopened; the caller opens and disposes it.
			return new SqlConnection(GetSQLConnectionString(CurrentServiceConfig, NomeSecao));
		}

		/// <summary>
		/// Retorna ConnectionString do SQL Server de acordo com uma seção da configuração do Serviço
		/// </summary>
		/// <param name="CurrentServiceConfig">Configuração do Serviço</param>
		/// <param name="NomeSecao">Nome da Seção de configuração do SQl Server para ser usada como referência</param>
		/// <returns></returns>
		public static string GetSQLConnectionString(XmlConfigSource CurrentServiceConfig, string NomeSecao)
		{
			string Server, Database, User, Password;
			bool WindowsAuthentication;

			IConfig SQLServerConfig = CurrentServiceConfig.Configs[NomeSecao];

			// A missing section throws KeyNotFoundException naming the section and the
			// configuration file path.
			if (SQLServerConfig == null)
			{
				throw new KeyNotFoundException("Seção '" + NomeSecao + "'não encontrada no Arquivo de Configuração do Serviço(" + CurrentServiceConfig.SavePath + ")");
			}

			Server = SQLServerConfig.GetString("Server");
			Database = SQLServerConfig.GetString("Database");
			User = SQLServerConfig.GetString("User");
			Password = SQLServerConfig.GetString("Password");
			WindowsAuthentication = SQLServerConfig.GetBoolean("WindowsAuthentication");

			SqlConnectionStringBuilder strConn = new SqlConnectionStringBuilder();

			//preenche string de conexão
			strConn.DataSource = Server;
			strConn.InitialCatalog = Database;
			// MARS is enabled, so several readers can be open on one connection.
			strConn.MultipleActiveResultSets = true;
			// When WindowsAuthentication is true, the User and Password values read above are not
			// used.
			strConn.IntegratedSecurity = WindowsAuthentication;

			//preenche credenciais de conexão (quando necessário)
			if (!strConn.IntegratedSecurity)
			{
				strConn.UserID = User;
				strConn.Password = Password;
			}

			strConn.ApplicationName = "Selnerel Synchronization Server Service";

			return strConn.ConnectionString;
		}

		/// <summary>
		/// Método para conversão de conjuntos de operações no formato XML em T-SQL
		/// </summary>
		/// <param name="Xml_Transacao">XML de operações</param>
		/// <param name="strConnection">ConnectionString</param>
		/// <param name="Print_SQl">opção para imprimir instruções T-SQL no Console</param>
		/// <param name="Execute">opção para executar instruções T-SQL no SQL SERVER</param>
		/// <returns></returns>      
		public static void XmlToSQL(System.Data.SqlTypes.SqlXml Xml_Transacao, string strConnection, bool Print_SQl = false, bool Execute = true)
		{
			XmlReader reader = null;
			reader = Xml_Transacao.CreateReader();

			//Carrega XmlDocument a partir de um XmlReader
			XmlDocument txml = new XmlDocument();
			txml.Load(reader);

			// Rows affected by the last executed batch, read from the @ROWCOUNT output parameter.
			// It stays 0 when Execute is false.
			int Linha_Alterada = 0;
			string enter = "\r\n";
			string Cmd_Comum = "";
			string Cmd_SQL_Update = "";
			string Cmd_SQL_Insert = "";
			string Cmd_SQL_Delete = "";
			string Cmd_SQL = null;
			string Sql_Where = "";
			string Sql_Insert_Campos = "";
			string Sql_Insert_Valores = "";
			string Sql_Update_SetCampos = "";

			//Captura nome da tabela
			string NomeTabela = txml.SelectSingleNode("//Transacao/@Tabela").Value;

			//Captura tipo do comando
			string TipoTransacao = txml.SelectSingleNode("//Transacao/@TipoComando").Value;

			string Campo;
			string Valor;

			bool IsChaveData;
			bool ValorNulo;

			int QtdCampos_Chave = 0;
			int QtdCampos_Chave_TX = 0; //captura a quantidade de campos chaves enviadas na transação, realizado para validar que a quantidade de campos seja a mesma da definição de chaves.
			// One-based row number, used only in error messages.
			int QtdLinhas = 1;
			string NomeCampoIdentity = "";
			bool _identity_isKeyField = false;

			//Captura as linhas das operações
			XmlNodeList Nodes_Linhas = null;

			// Every Linha element anywhere in the document is one row. Each child of a row is one
			// column: the tag name is the column name and the text is the value.
			Nodes_Linhas = txml.GetElementsByTagName("Linha");

			//Captura definições de chaves
			XmlNodeList Keys = txml.GetElementsByTagName("KeyName");

			//carrega chaves para uma StringList
			List<string> ListaKeys = new List<string>();
			foreach (XmlNode node in Keys)
			{
				// Key names are upper-cased, as are column names below, so matching ignores case.
				ListaKeys.Add(node.InnerText.ToUpper());
			}

			//verifica quantidade
			QtdCampos_Chave = ListaKeys.Count;
			// Without keys no WHERE clause could pick out a row, so the whole call is refused
			// before connecting.
			if (QtdCampos_Chave == 0)
			{
				throw new ArgumentException("Não ha definição de chaves primarias no XML passado como parâmetro.");
			}

			using (SqlConnection conn = new SqlConnection(strConnection))
			{
				conn.Open();
				// Looked up once, before the transaction starts. An empty string means the table
				// has no identity column.
				NomeCampoIdentity = getNomeCampoIdentity(NomeTabela, conn);

				// All rows share one transaction, committed only after the last row. Any exception
				// before Commit leaves it uncommitted, and disposing it rolls the work back.
				using (SqlTransaction trans = conn.BeginTransaction())
				{
					using (SqlCommand cmd = new SqlCommand())
					{
						cmd.Connection = conn;
						cmd.Transaction = trans;
						// One output parameter serves every row's batch. Each batch sets @ROWCOUNT
						// from @@ROWCOUNT, and the value after the update part decides whether the
						// insert runs.
						SqlParameter param = cmd.Parameters.AddWithValue("@ROWCOUNT", 0);
						param.Direction = System.Data.ParameterDirection.Output;
						foreach (XmlNode Linha in Nodes_Linhas)
						{
							//processa conteúdo da linha
							foreach (XmlNode item in Linha.ChildNodes)
							{
								Campo = item.Name.ToUpper();

								//verifica se é campo identity
								if (NomeCampoIdentity != "" && NomeCampoIdentity == Campo)
								{
									_identity_isKeyField = true;
								}

								//verifica se é chave
								if (ListaKeys.IndexOf(Campo) > -1)
								{
									// Each key column found in the row raises the per-row count
									// that is checked after the column loop.
									IsChaveData = true;
									QtdCampos_Chave_TX++; //aumenta a contagem de chaves enviada na transação
								}
								else
								{
									IsChaveData = false;
								}

								//verifica se é Nil
								if (item.Attributes["xsi:nil"] != null)
								{
									// This branch is taken when the column has an attribute whose
									// qualified name is exactly xsi:nil. The column then becomes
									// NULL whatever its text.
									ValorNulo = true;
									Valor = "";
								}
								else
								{
									ValorNulo = false;
									// Single quotes are doubled so the value fits inside an N'...'
									// literal, e.g. O'Neil becomes O''Neil.
									Valor = item.InnerText.Replace("'", "''");
								}

								//verifica se é chave e Nil
								if (IsChaveData)
								{
									// A null key would leave the row unidentifiable, so processing
									// aborts with the row number and column name.
									if (ValorNulo)
									{
										throw new ArgumentException("Campo chave não pode ter valor nulo (O problema ocorreu na " + QtdLinhas.ToString() + "ª linha da Transação, no campo [" + Campo + "]).");
									}
								}

								//monta condição de Where p/ usar no comando
								if (IsChaveData)
								{
									// Each key appends " AND [COL] = N'value'". Because the
									// statements start with WHERE 1 = 1, every condition can use
									// the same AND prefix. Keys ID=5 and LOJA=2 give WHERE 1 = 1
									// AND [ID] = N'5' AND [LOJA] = N'2'.
									Sql_Where = Sql_Where + " AND " + QuoteIdentifier(Campo);
									if (!ValorNulo)
									{
										Sql_Where = Sql_Where + " = N'" + Valor + "'";
									}
									else
									{
										Sql_Where += " IS NULL";
									}
								}

								//monta conteúdo para Insert
								Sql_Insert_Campos = Sql_Insert_Campos + "\t" + QuoteIdentifier(Campo) + "," + enter;
								// The column was already added to the INSERT column list above,
								// key or not. Here its value goes to the VALUES list, and to the
								// SET list only for non-keys, since keys form the match condition.
								if (!ValorNulo)
								{
									//Se a coluna não for chave, guarda valor do SET
									if (!IsChaveData)
									{
										Sql_Update_SetCampos = Sql_Update_SetCampos + "\t" + QuoteIdentifier(Campo) + " = N'" + Valor + "'," + enter;
									}
									Sql_Insert_Valores = Sql_Insert_Valores + "\tN'" + Valor + "' /*[" + Campo + "]*/," + enter;
								}
								else
								{
									//Se a coluna não for chave, guarda valor do SET
									if (!IsChaveData)
									{
										Sql_Update_SetCampos = Sql_Update_SetCampos + "\t" + QuoteIdentifier(Campo) + " = NULL," + enter;
									}
									Sql_Insert_Valores = Sql_Insert_Valores + "\tNULL /*[" + Campo + "]*/," + enter;
								}
							}

							//verifica se a quantidade de campos de chave da definição bate com a quantidade enviada na Transação.
							if (QtdCampos_Chave_TX != QtdCampos_Chave)
							{
								// Catches rows missing a key, e.g. keys ID and LOJA but a row with
								// only ID gives 1 against 2 and aborts.
								throw new ArgumentException("A Definição de Chaves Primarias do XML contem " + QtdCampos_Chave.ToString() + " campos, porém a " + QtdLinhas.ToString() + "ª linha da Transação recebida possui apenas " + QtdCampos_Chave_TX.ToString() + " desses campos em seu conteudo, operação cancelada.");
							}

							//Monta operação passando os parâmetros construídos
							if (TipoTransacao == "D")
							{
								// TipoComando D yields a DELETE by key; any other value yields the
								// upsert below.
								Cmd_SQL_Delete = "DELETE " + QuoteIdentifier(NomeTabela) + "  WHERE 1 = 1 " + Sql_Where + enter +
												 "SET @ROWCOUNT = @@ROWCOUNT";
								Cmd_SQL = Cmd_SQL_Delete;
							}
							else
							{
								//retira as últimas vírgulas
								Sql_Insert_Campos = Sql_Insert_Campos.Substring(0, (Sql_Insert_Campos.Length - 3));
								// Cuts the trailing ",\r\n" (three characters) from each list, so
								// "\t[ID],\r\n\t[NOME],\r\n" becomes "\t[ID],\r\n\t[NOME]". The
								// key-count check guarantees at least one column by this point.
								Sql_Insert_Valores = Sql_Insert_Valores.Substring(0, (Sql_Insert_Valores.Length - 3));
								// The SET list is empty for key-only rows, hence Math.Max. That
								// case emits SELECT 1 FROM the table instead of UPDATE, so
								// @@ROWCOUNT still shows whether the row exists. For table T with
								// ID=5 (key) and NOME=X the batch is: UPDATE [T] SET [NOME] = N'X'
								// WHERE 1 = 1 AND [ID] = N'5'; SET @ROWCOUNT = @@ROWCOUNT; IF
								// @ROWCOUNT = 0 BEGIN INSERT INTO [T] ([ID], [NOME]) VALUES (N'5',
								// N'X') END.
								Sql_Update_SetCampos = Sql_Update_SetCampos.Substring(0, Math.Max(Sql_Update_SetCampos.Length - 3, 0));
								
								//constrói Comando Comum
								Cmd_Comum = "--DECLARE @ROWCOUNT INT -- DESCOMENTE ESSA LINHA PARA DEBUGAR" + enter +
											//linha só de chaves não tem o que atualizar: apenas conta se a linha existe
											(Sql_Update_SetCampos == "" ? "SELECT 1 FROM " + QuoteIdentifier(NomeTabela) + enter :
											"UPDATE" + enter +
											"\t" + QuoteIdentifier(NomeTabela) + enter +
											"SET" + enter +
											"" + Sql_Update_SetCampos + enter) +
											"WHERE 1 = 1 " + Sql_Where + enter;

								//constrói comando para pegar Rowcount
								Cmd_SQL_Update = "SET @ROWCOUNT = @@ROWCOUNT" + enter;

								//constrói comando insert caso o update não afete nenhuma linha
								Cmd_SQL_Insert = "INSERT INTO " + QuoteIdentifier(NomeTabela) + enter +
												 "(" + enter +
												 "" + Sql_Insert_Campos + enter +
												 ")" + enter +
												 "VALUES" + enter +
												 "(" + enter +
												 Sql_Insert_Valores + enter +
												 ")" + enter +
												 "SET @ROWCOUNT = @@ROWCOUNT";

								//verifica se há campo identity no comando.
								if (_identity_isKeyField)
								{
									// Explicit values for an identity column need IDENTITY_INSERT
									// on around the INSERT. It is switched off again because SQL
									// Server allows only one table per session to have it on.
									Cmd_SQL_Insert = "SET IDENTITY_INSERT " + QuoteIdentifier(NomeTabela) + " ON" + enter +
													 Cmd_SQL_Insert + enter +
													 "SET IDENTITY_INSERT " + QuoteIdentifier(NomeTabela) + " OFF";
								}

								//constrói comando IF 
								Cmd_SQL_Insert = "IF @ROWCOUNT = 0" + enter +
												 "BEGIN" + enter +
												 "" + Cmd_SQL_Insert + enter +
												 "END";

								//juntando tudo
								Cmd_SQL = Cmd_Comum + Cmd_SQL_Update + Cmd_SQL_Insert;
							}

							//se marcado para imprimir
							if (Print_SQl)
							{
								// Upserts print as three parts, the same text that is executed but
								// split by extra line breaks.
								if (TipoTransacao == "D")
								{
									Console.WriteLine(Cmd_SQL);
								}
								else
								{
									Console.WriteLine(Cmd_Comum);
									Console.WriteLine(Cmd_SQL_Update);
									Console.WriteLine(Cmd_SQL_Insert);
								}
							}

							//se marcado para executar
							if (Execute)
							{
								// The same command object is reused for every row. Only its text
								// changes, while the shared parameter carries each row's count
								// back.
								cmd.CommandText = Cmd_SQL;
								cmd.ExecuteNonQuery();
								// After an upsert this holds the INSERT's count if the insert ran,
								// otherwise the UPDATE's (or SELECT's) count.
								Linha_Alterada = (int)cmd.Parameters["@ROWCOUNT"].Value;
							}

							//verifica se o comando alterou mais de uma linha, e ai aborta
							if (Linha_Alterada > 1)
							{
								// More than one affected row means the keys do not identify a
								// single row. Throwing here also skips Commit, so nothing from
								// this call is kept.
								throw new ArgumentException("Ao processar a " + QtdLinhas + "ª linha contida no XML, a operação T-SQL de atualização afetou mais de um registro (" + Linha_Alterada.ToString() + " registros afetados) da tabela [" + NomeTabela + "] onde o permitido é apenas um, isso ocorre devido a inconsistência na configuração da chave primaria das tabelas envolvidas na replicação, operação cancelada.");
							}

							//Zera variáveis para finalizar processamente da linha guardada no XML e passar p/ a próxima
							QtdCampos_Chave_TX = 0;
							Sql_Where = "";
							Sql_Insert_Campos = "";
							Sql_Insert_Valores = "";
							Sql_Update_SetCampos = "";

							QtdLinhas += 1;
						}

						// Reached only if every row passed, which makes the whole document
						// all-or-nothing.
						trans.Commit();
					}
				}
			}
		}

		/// <summary>
		/// Método para conversão de conjuntos de operações no formato XML em T-SQL
		/// </summary>
		/// <param name="Xml_Transacao">XML de operações</param> 
		/// <param name="strConnection">ConnectionString para consultar o campo identity da tabela (sem ela, IDENTITY_INSERT não é emitido)</param>
		/// <returns>Tupla com Resultado(True p/ sucesso, False para erro), mensagem(caso erro), Lista de Comandos T-SQL resultado e Nome da Tabela Manipulada</returns>
		public static Tuple<bool, string, List<string>, string> XmlToSQL(System.Data.SqlTypes.SqlXml Xml_Transacao, string strConnection = null)
		{
			string message;
			// Returned in every outcome. On failure it holds the batches built for the rows before
			// the failing one.
			List<string> ListaComandosSQL = new List<string>();

			XmlReader reader = null;
			reader = Xml_Transacao.CreateReader();

			//Carrega XmlDocument a partir de um XmlReader
			XmlDocument txml = new XmlDocument();
			txml.Load(reader);


			string enter = "\r\n";
			string Cmd_Comum = "";
			string Cmd_SQL_Update = "";
			string Cmd_SQL_Insert = "";
			string Cmd_SQL_Delete = "";
			string Cmd_SQL = null;
			string Sql_Where = "";
			string Sql_Insert_Campos = "";
			string Sql_Insert_Valores = "";
			string Sql_Update_SetCampos = "";

			//Captura nome da tabela
			string NomeTabela = txml.SelectSingleNode("//Transacao/@Tabela").Value;

			//Captura tipo do comando
			string TipoTransacao = txml.SelectSingleNode("//Transacao/@TipoComando").Value;

			string Campo;
			string Valor;

			bool IsChaveData;
			bool ValorNulo;

			int QtdCampos_Chave = 0;
			int QtdCampos_Chave_TX = 0; //captura a quantidade de campos chaves enviadas na transação, realizado para validar que a quantidade de campos seja a mesma da definição de chaves.
			int QtdLinhas = 1;
			string NomeCampoIdentity = "";
			bool _identity_isKeyField = false;

			//Captura as linhas das operações
			XmlNodeList Nodes_Linhas = null;

			Nodes_Linhas = txml.GetElementsByTagName("Linha");

			//Captura definições de chaves
			XmlNodeList Keys = txml.GetElementsByTagName("KeyName");

			//carrega chaves para uma StringList
			List<string> ListaKeys = new List<string>();
			foreach (XmlNode node in Keys)
			{
				ListaKeys.Add(node.InnerText.ToUpper());
			}

			//verifica quantidade
			QtdCampos_Chave = ListaKeys.Count;
			if (QtdCampos_Chave == 0)
			{
				// Unlike the executing overload, bad input is reported through the tuple's flag
				// and message rather than thrown.
				message =  "Não ha definição de chaves primarias no XML passado como parâmetro.";
				return new Tuple<bool, string, List<string>, string>(false, message, ListaComandosSQL, NomeTabela);
			}

			// Without a connection string no identity lookup happens, NomeCampoIdentity stays
			// empty, and no IDENTITY_INSERT wrapping is generated.
			if (strConnection != null)
			{
				using (SqlConnection conn = new SqlConnection(strConnection))
				{
					// The connection is opened only for the lookup and closed as soon as the using
					// block ends.
					conn.Open();
					NomeCampoIdentity = getNomeCampoIdentity(NomeTabela, conn);
				}
			}

			foreach (XmlNode Linha in Nodes_Linhas)
			{
				//processa conteúdo da linha
				foreach (XmlNode item in Linha.ChildNodes)
				{
					Campo = item.Name.ToUpper();

					//verifica se é campo identity
					if (NomeCampoIdentity != "" && NomeCampoIdentity == Campo)
					{
						_identity_isKeyField = true;
					}

					//verifica se é chave
					if (ListaKeys.IndexOf(Campo) > -1)
					{
						IsChaveData = true;
						QtdCampos_Chave_TX++; //aumenta a contagem de chaves enviada na transação
					}
					else
					{
						IsChaveData = false;
					}

					//verifica se é Nil
					if (item.Attributes["xsi:nil"] != null)
					{
						ValorNulo = true;
						Valor = "";
					}
					else
					{
						ValorNulo = false;
						// Quotes are doubled exactly as in the executing overload.
						Valor = item.InnerText.Replace("'", "''");
					}

					//verifica se é chave e Nil
					if (IsChaveData)
					{
						if (ValorNulo)
						{
							message = "Campo chave não pode ter valor nulo (O problema ocorreu na " + QtdLinhas.ToString() + "ª linha da Transação, no campo [" + Campo + "]).";
							return new Tuple<bool, string, List<string>, string>(false, message, ListaComandosSQL, NomeTabela);
						}
					}

					//monta condição de Where p/ usar no comando
					if (IsChaveData)
					{
						Sql_Where = Sql_Where + " AND " + QuoteIdentifier(Campo);
						if (!ValorNulo)
						{
							Sql_Where = Sql_Where + " = N'" + Valor + "'";
						}
						else
						{
							Sql_Where += " IS NULL";
						}
					}

					//monta conteúdo para Insert
					Sql_Insert_Campos = Sql_Insert_Campos + "\t" + QuoteIdentifier(Campo) + "," + enter;
					if (!ValorNulo)
					{
						//Se a coluna não for chave, guarda valor do SET
						if (!IsChaveData)
						{
							Sql_Update_SetCampos = Sql_Update_SetCampos + "\t" + QuoteIdentifier(Campo) + " = N'" + Valor + "'," + enter;
						}
						Sql_Insert_Valores = Sql_Insert_Valores + "\tN'" + Valor + "' /*[" + Campo + "]*/," + enter;
					}
					else
					{
						//Se a coluna não for chave, guarda valor do SET
						if (!IsChaveData)
						{
							Sql_Update_SetCampos = Sql_Update_SetCampos + "\t" + QuoteIdentifier(Campo) + " = NULL," + enter;
						}
						Sql_Insert_Valores = Sql_Insert_Valores + "\tNULL /*[" + Campo + "]*/," + enter;
					}
				}

				//verifica se a quantidade de campos de chave da definição bate com a quantidade enviada na Transação.
				if (QtdCampos_Chave_TX != QtdCampos_Chave)
				{
					message = "A Definição de Chaves Primarias do XML contem " + QtdCampos_Chave.ToString() + " campos, porém a " + QtdLinhas.ToString() + "ª linha da Transação recebida possui apenas " + QtdCampos_Chave_TX.ToString() + " desses campos em seu conteudo, operação cancelada.";
					return new Tuple<bool, string, List<string>, string>(false, message, ListaComandosSQL, NomeTabela);
				}

				//Monta operação passando os parâmetros construídos
				if (TipoTransacao == "D")
				{
					Cmd_SQL_Delete = "DELETE " + QuoteIdentifier(NomeTabela) + "  WHERE 1 = 1 " + Sql_Where + enter +
									 "SET @ROWCOUNT = @@ROWCOUNT";
					Cmd_SQL = Cmd_SQL_Delete;
				}
				else
				{
					//retira as últimas vírgulas
					Sql_Insert_Campos = Sql_Insert_Campos.Substring(0, (Sql_Insert_Campos.Length - 3));
					Sql_Insert_Valores = Sql_Insert_Valores.Substring(0, (Sql_Insert_Valores.Length - 3));
					// The returned batches use @ROWCOUNT without declaring it, since the DECLARE
					// line stays commented. Whoever runs them must supply that variable, as the
					// executing overload does with its output parameter.
					Sql_Update_SetCampos = Sql_Update_SetCampos.Substring(0, Math.Max(Sql_Update_SetCampos.Length - 3, 0));

					//constrói Comando Comum
					Cmd_Comum = "--DECLARE @ROWCOUNT INT -- DESCOMENTE ESSA LINHA PARA DEBUGAR" + enter +
								//linha só de chaves não tem o que atualizar: apenas conta se a linha existe
								(Sql_Update_SetCampos == "" ? "SELECT 1 FROM " + QuoteIdentifier(NomeTabela) + enter :
								"UPDATE" + enter +
								"\t" + QuoteIdentifier(NomeTabela) + enter +
								"SET" + enter +
								"" + Sql_Update_SetCampos + enter) +
								"WHERE 1 = 1 " + Sql_Where + enter;

					//constrói comando para pegar Rowcount
					Cmd_SQL_Update = "SET @ROWCOUNT = @@ROWCOUNT" + enter;

					//constrói comando insert caso o update não afete nenhuma linha
					Cmd_SQL_Insert = "INSERT INTO " + QuoteIdentifier(NomeTabela) + enter +
									 "(" + enter +
									 "" + Sql_Insert_Campos + enter +
									 ")" + enter +
									 "VALUES" + enter +
									 "(" + enter +
									 Sql_Insert_Valores + enter +
									 ")" + enter +
									 "SET @ROWCOUNT = @@ROWCOUNT";

					//verifica se há campo identity no comando.
					if (_identity_isKeyField)
					{
						Cmd_SQL_Insert = "SET IDENTITY_INSERT " + QuoteIdentifier(NomeTabela) + " ON" + enter +
										 Cmd_SQL_Insert + enter +
										 "SET IDENTITY_INSERT " + QuoteIdentifier(NomeTabela) + " OFF";
					}

					//constrói comando IF 
					Cmd_SQL_Insert = "IF @ROWCOUNT = 0" + enter +
									 "BEGIN" + enter +
									 "" + Cmd_SQL_Insert + enter +
									 "END";

					//juntando tudo
					Cmd_SQL = Cmd_Comum + Cmd_SQL_Update + Cmd_SQL_Insert;
				}

				// One complete batch per row, in document order; for D rows it is the DELETE.
				ListaComandosSQL.Add(Cmd_SQL);

				//Zera variáveis para finalizar processamente da linha guardada no XML e passar p/ a próxima
				QtdCampos_Chave_TX = 0;
				Sql_Where = "";
				Sql_Insert_Campos = "";
				Sql_Insert_Valores = "";
				Sql_Update_SetCampos = "";

				QtdLinhas += 1;
			}

			// Success: empty message, all batches, and the table name as read from the XML.
			return new Tuple<bool, string, List<string>, string>(true, "", ListaComandosSQL, NomeTabela);
		}


		/// <summary>
		/// Função retorna o Nome do campo do tipo Identity de uma determinada tabela
		/// </summary>
		/// <param name="_nmTabela">nome da tabela a ser verificada</param>
		/// <param name="_conn">conexão a ser utilizada para verificação</param>
		/// <returns></returns>
		private static string  getNomeCampoIdentity(string _nmTabela, SqlConnection _conn)
		{	//executa query para verificar qual campo é identity
			SqlCommand cmd = new SqlCommand();
			SqlDataReader rs;
			string r = "";

			//monta comando de consulta
			string querySQL = "SELECT NAME " +
							  "FROM SYS.IDENTITY_COLUMNS " +
							  "WHERE OBJECT_ID = OBJECT_ID(@NomeTabela)";

			cmd.Connection = _conn;
			cmd.CommandText = querySQL;
			// The name goes to OBJECT_ID as a parameter, so it can carry a schema such as dbo.T. A
			// null name becomes an empty string, which matches no table and gives an empty result.
			cmd.Parameters.AddWithValue("@NomeTabela", _nmTabela ?? "");
			rs = cmd.ExecuteReader();

			// A table has at most one identity column, so only the first row is read. The name is
			// upper-cased to match the upper-cased column names in XmlToSQL, and r stays empty
			// when there is none.
			if (rs.Read())
			{
				r = rs["NAME"].ToString().ToUpper();
			}

			// The reader is closed before returning because callers go on to run other commands on
			// the same connection.
			rs.Close();
			return r;
		}

		/// <summary>
		/// Delimita um identificador T-SQL (tabela ou coluna) entre colchetes
		/// </summary>
		private static string QuoteIdentifier(string nome)
		{
			// Closing brackets are doubled so the name stays one identifier: a]b becomes [a]]b]. A
			// null name throws.
			return "[" + nome.Replace("]", "]]") + "]";
		}

		public static string ServiceDirectory()
		{
			// Uses the folder of the running executable, not the current working directory.
			return Path.GetDirectoryName(System.Diagnostics.Process.GetCurrentProcess().MainModule.FileName);
		}
	}
}
