namespace Microsoft.SystemsManagementServer.Automation
{
	using System;
	using System.Management;

	/// <summary>
	///		Informações sobre um programa
	/// </summary>
	public class SMSProgram
	{
		/// <summary>
		///		Bits que determinam se o programa dependente será sempre executado
		/// </summary>
		private const int AP_AC_RUN_DEPENDENT_ALWAYS	= 0x00000080;
		/// <summary>
		/// AP_RUN_DEPENDENT_ALWAYS is the union of the two bits, 0x80 | 0x200 = 0x280. Setting it
		/// sets both bits, clearing it clears both, and the getter reports true if either bit is
		/// set.
		/// </summary>
		private const int AP_OLD_RUN_DEPENDENT_ALWAYS	= 0X00000200;
		private const int AP_RUN_DEPENDENT_ALWAYS		= 0X00000280;
		/// <summary>
		/// Bit used by SuppressProgramNotification.
		/// </summary>
		private const int AP_SUPPRESS_COUNTDOWN	= 0x00000400;
		/// <summary>
		///		Bit que determina se o programa requer reinicialização do Software Instalado
		/// </summary>
		private const int AP_REQUIRES_APM_RESTART	= 0x00000800;
		/// <summary>
		///		Bit que determina se o programa está desativado
		/// </summary>
		private const int AP_DISABLED				= 0x00001000;
		/// <summary>
		///		Bit que determina se o programa é executado sem interação com o usuário
		/// </summary>
		private const int AP_UNATTENDED				= 0x00002000;
		/// <summary>
		///		Bit que determina se o programa é executado no contexto do usuário
		/// </summary>
		private const int AP_USER_CONTEXT			= 0X00004000;
		/// <summary>
		///		Bit que determina se o programa é executado com privilégios administrativos
		/// </summary>
		private const int AP_ADV_RIGHTS				= 0x00008000;
		/// <summary>
		///		Bit que determina se o programa é executado para cada usuário
		/// </summary>
		private const int AP_EVERY_USER				= 0x00010000;
		/// <summary>
		///		Bit que determina se o usuário pode permanecer desconectado durante a execução
		/// </summary>
		private const int AP_NO_USER				= 0x00020000;
		/// <summary>
		///		Bit que determina se o agente pode forçar o término do programa
		/// </summary>
		private const int AP_OK_TO_QUIT				= 0x00040000;
		/// <summary>
		///		Bit que determina se o agente pode forçar a reinicialização do computador
		/// </summary>
		private const int AP_OK_REBOOT				= 0x00080000;
		/// <summary>
		///		Bit que determina se o agente pode forçar o encerramento da sessão dos usuários
		/// </summary>
		private const int AP_OK_LOGOFF				= 0X02000000;
		/// <summary>
		///		Bit que determina se o programa é executado com a conta do Software Instalado
		/// </summary>
		private const int AP_RUN_ACCOUNT			= 0X04000000;
		/// <summary>
		///		Bit que determina se o programa pode ser executado em qualquer plataforma do grupo
		/// </summary>
		private const int AP_ANY_PLATFORM			= 0x08000000;
		/// <summary>
		///		Bit que determina se o programa ainda está em execução no computador
		/// </summary>
		private const int AP_STILL_RUNNING			= 0x10000000;
		/// <summary>
		///		Bit que determina se o agente instala a opção de remoção de programa do pacote
		/// </summary>
		private const int AP_SUPPORT_UNINSTALL		= 0x20000000;
		/// <summary>
		///		Bit que determina se o agente não possui plataformas compatíveis com o programa
		/// </summary>
		private const int AP_BAD_PLATFORM			= 0x40000000;
		/// <summary>
		///		Bit que determina se o programa está configurado para executar a partir de um caminho UNC
		/// </summary>
		private const int AP_UNC_PATH				= 0x00100000;
		/// <summary>
		///		Bit que determina se o programa está configurado para ser reconectado no logon
		/// </summary>
		private const int AP_PERSISTENT				= 0x00200000;
		/// <summary>
		///		Bit que determina se o programa está configurado para executar minimizado
		/// </summary>
		private const int AP_MINIMIZED				= 0x00400000;
		/// <summary>
		///		Bit que determina se o programa está configurado para executar maximizado
		/// </summary>
		private const int AP_MAXIMIZED				= 0x00800000;
		/// <summary>
		///		Bit que determina se o programa está configurado para executar invisível
		/// </summary>
		private const int AP_HIDE_WINDOW			= 0x01000000;
		/// <summary>
		///		Usado para limpar os bits de estado da janela
		/// </summary>
		private const int c_RunWindowMask = ~(AP_MINIMIZED | AP_MAXIMIZED | AP_HIDE_WINDOW);
		/// <summary>
		///		Usado para limpar os bits de estado após execução
		/// </summary>
		private const int c_AfterRunningMask = ~(AP_OK_REBOOT | AP_OK_TO_QUIT | AP_OK_LOGOFF);
		/// <summary>
		///		Usado para limpar os bits de estado do programa
		/// </summary>
		private const int c_ProgramCanRunMask = ~(AP_USER_CONTEXT | AP_NO_USER);

		/// <summary>
		///		Nome do programa
		/// </summary>
		private string m_sProgramName;
		/// <summary>
		///		Chave de remoção do programa
		/// </summary>
		private string m_sRemovalKey;
		/// <summary>
		///		Modelo SMSProvider que originou este pacote
		/// </summary>
		private SMSProvider m_oProvider = null;
		/// <summary>
		///		Pacote ao qual este programa pertence
		/// </summary>
		private SMSPackage m_oPackage = null;
		/// <summary>
		///		Plataformas suportadas por este programa
		/// </summary>
		private SMSSupportedPlatformCollection m_cSupportedPlatforms = new SMSSupportedPlatformCollection();

		/// <summary>
		///		Informações do provedor que originou este pacote
		/// </summary>
		public Microsoft.SystemsManagementServer.Automation.SMSProvider Provider
		{
			get {return m_oProvider;}
		}

		/// <summary>
		///		Pacote ao qual este programa pertence
		/// </summary>
		public Microsoft.SystemsManagementServer.Automation.SMSPackage OwnerPackage
		{
			get {return m_oPackage;}
		}

		/// <summary>
		///		Nome do programa
		/// </summary>
		public string ProgramName
		{
			get {return m_sProgramName;}
		}

		/// <summary>
		///		Flags de controle de programa
		/// </summary>
		public int ProgramFlags;
		/// <summary>
		///		Caminho do programa
		/// </summary>
		public string CommandLine;
		/// <summary>
		///		Comentário do desenvolvedor sobre este programa
		/// </summary>
		public string Comment;
		/// <summary>
		///		Diretório de trabalho deste programa
		/// </summary>
		public string WorkingDirectory;
		/// <summary>
		///		Descrição deste programa
		/// </summary>
		public string Description;
		/// <summary>
		///		Disco mínimo para instalação deste programa
		/// </summary>
		public string DiskSpaceReq;
		/// <summary>
		///		Tempo estimado que este programa consome pelo agente
		/// </summary>
		public int Duration;
		/// <summary>
		///		Requisitos de hardware para este programa
		/// </summary>
		public string Requirements;
		/// <summary>
		///		Letra da unidade para mapeamento de unidade de rede
		/// </summary>
		public string DriveLetter;
		/// <summary>
		///		Caminho do MSI (iProxy)
		/// </summary>
		public string MSIFilePath;
		/// <summary>
		///		Product ID do MSI (iProxy)
		/// </summary>
		public string MSIProductID;
		/// <summary>
		///		Hierarquia de aplicativos em formato XML
		/// </summary>
		public string ApplicationHierarchy;
		/// <summary>
		///		Flags de informações do dispositivo
		/// </summary>
		public int DeviceFlags;
		/// <summary>
		///		Dados do software associado a este programa
		/// </summary>
		public byte[] ISVData;
		/// <summary>
		///		Tamanho dos dados do software associado a este programa
		/// </summary>
		public int ISVDataSize;
		/// <summary>
		///		Programa dependente deste programa
		/// </summary>
		public SMSProgram DependentProgram;

		/// <summary>
		///		Lista de plataformas suportadas por este programa
		/// </summary>
		public SMSSupportedPlatformCollection SupportedOperatingSystems {get {return m_cSupportedPlatforms;}}

		/// <summary>
		///		Executar este programa em qualquer plataforma do grupo
		/// </summary>
		public bool RunOnAnyPlatform
		{
			// The test with > 0 works because none of these single bits is the sign bit.
			get {return (ProgramFlags & AP_ANY_PLATFORM) > 0;}
			set
			{
				if (value)
					ProgramFlags |= AP_ANY_PLATFORM;
				else
					ProgramFlags &= ~AP_ANY_PLATFORM;
			}
		}

		/// <summary>
		///		Executar este programa com direitos administrativos
		/// </summary>
		public bool RunWithAdminRights
		{
			get {return (ProgramFlags & AP_ADV_RIGHTS) > 0;}
			set
			{
				if (value)
					ProgramFlags |= AP_ADV_RIGHTS;
				else
					ProgramFlags &= ~AP_ADV_RIGHTS;
			}
		}

		/// <summary>
		///		Executar este programa com a conta sistema de instalação de software
		/// </summary>
		public bool UseSoftwareInstallationAccount
		{
			get {return (ProgramFlags & AP_RUN_ACCOUNT) > 0;}
			set
			{
				if (value)
					ProgramFlags |= AP_RUN_ACCOUNT;
				else
					ProgramFlags &= ~AP_RUN_ACCOUNT;
			}
		}

		/// <summary>
		///		Este programa permite interação com o usuário
		/// </summary>
		public bool AllowUserToInteractWithProgram
		{
			// The stored bit is inverted: AP_UNATTENDED set means no user interaction.
			get {return (ProgramFlags & AP_UNATTENDED) == 0;}
			set
			{
				if (!value)
					ProgramFlags |= AP_UNATTENDED;
				else
					ProgramFlags &= ~AP_UNATTENDED;
			}
		}

		/// <summary>
		///		Reconectar ao DP no logon
		/// </summary>
		public bool ReconnectToDPAtLogon
		{
			get {return (ProgramFlags & AP_PERSISTENT) > 0;}
			set
			{
				if (value)
					ProgramFlags |= AP_PERSISTENT;
				else
					ProgramFlags &= ~AP_PERSISTENT;
			}
		}

		/// <summary>
		///		Executar sempre o programa dependente
		/// </summary>
		public bool AlwaysRunDependentProgram
		{
			get {return (ProgramFlags & AP_RUN_DEPENDENT_ALWAYS) > 0;}
			set
			{
				if (value)
					ProgramFlags |= AP_RUN_DEPENDENT_ALWAYS;
				else
					ProgramFlags &= ~AP_RUN_DEPENDENT_ALWAYS;
			}
		}

		/// <summary>
		///		Suprimir as mensagens padrões de execução do programa
		/// </summary>
		public bool SuppressProgramNotification
		{
			get {return (ProgramFlags & AP_SUPPRESS_COUNTDOWN) > 0;}
			set
			{
				if (value)
					ProgramFlags |= AP_SUPPRESS_COUNTDOWN;
				else
					ProgramFlags &= ~AP_SUPPRESS_COUNTDOWN;
			}
		}

		/// <summary>
		///		Programa habilitado
		/// </summary>
		public bool ProgramEnabled
		{
			// Inverted as well: AP_DISABLED set means the program is off.
			get {return (ProgramFlags & AP_DISABLED) == 0;}
			set
			{
				if (!value)
					ProgramFlags |= AP_DISABLED;
				else
					ProgramFlags &= ~AP_DISABLED;
			}
		}

		/// <summary>
		///		Determina se o programa será acionado por letra de unidade ou caminho UNC
		/// </summary>
		public DriveModes DriveMode
		{
			get
			{
				if ((ProgramFlags & AP_UNC_PATH) > 0)
					return DriveModes.UNC;
				else
					return DriveModes.MappedDrive;
			}
			set
			{
				if (value == DriveModes.UNC)
					ProgramFlags |= AP_UNC_PATH;
				else
					ProgramFlags &= ~AP_UNC_PATH;
			}
		}

		/// <summary>
		///		Determina se o programa será executado maximizado, minimizado ou invisível
		/// </summary>
		public ProgramRunModes RunMode
		{
			// If several window bits are set, Minimized wins over Maximized, which wins over
			// Hidden.
			get
			{
				// Verifica se o programa será executado minimizado
				if ((ProgramFlags & AP_MINIMIZED) > 0)
					return ProgramRunModes.Minimized;

				// Verifica se o programa será executado maximizado
				if ((ProgramFlags & AP_MAXIMIZED) > 0)
					return ProgramRunModes.Maximized;

				// Verifica se o programa será invisível
				if ((ProgramFlags & AP_HIDE_WINDOW) > 0)
					return ProgramRunModes.Hidden;

				// Execução normal
				return ProgramRunModes.Normal;
			}
			// The window bits are cleared first, so at most one is set afterwards; a value outside
			// the cases leaves all cleared, which reads back as Normal.
			set
			{
				// Limpa os bits de execução da janela
				ProgramFlags &= c_RunWindowMask;

				// Selecina um novo estado
				switch (value)
				{
					case ProgramRunModes.Normal:
						// Execução normal do programa
						break;

					case ProgramRunModes.Minimized:
						// Programa será minimizado
						ProgramFlags |= AP_MINIMIZED;
						break;

					case ProgramRunModes.Maximized:
						// Programa será maximizado
						ProgramFlags |= AP_MAXIMIZED;
						break;

					case ProgramRunModes.Hidden:
						// Programa será executado invisível
						ProgramFlags |= AP_HIDE_WINDOW;
						break;
				}
			}
		}

		/// <summary>
		///		Embutir as exigências de estado dos usuários
		/// </summary>
		public UserRequirementsFlags UserRequirements
		{
			// AP_USER_CONTEXT is checked before AP_NO_USER, so if both are set the result is
			// logged on.
			get
			{
				// Verifica se o programa será executado enquanto o usuário estiver conectado
				if ((ProgramFlags & AP_USER_CONTEXT) > 0)
					return UserRequirementsFlags.OnlyRunWhenUserLoggedOn;

				// Verifica se o programa será executado enquanto o usuário estiver desconectado
				if ((ProgramFlags & AP_NO_USER) > 0)
					return UserRequirementsFlags.OnlyRunWhenUserLoggedOff;

				// Execução normal
				return UserRequirementsFlags.RunWhetherLoggedOnOrOff;
			}
			// Both user-state bits are cleared before setting one, so they never end up both set
			// through this setter.
			set
			{
				// Limpa os bits da condição de execução do programa
				ProgramFlags &= c_ProgramCanRunMask;

				// Selecina um novo estado
				switch (value)
				{
					case UserRequirementsFlags.RunWhetherLoggedOnOrOff:
						// Execução normal do programa
						break;

					case UserRequirementsFlags.OnlyRunWhenUserLoggedOn:
						// Programa será executado com o contexto do usuário logado
						ProgramFlags |= AP_USER_CONTEXT;
						break;

					case UserRequirementsFlags.OnlyRunWhenUserLoggedOff:
						// Programa será executado com o contexto dos usuários desconectados
						ProgramFlags |= AP_NO_USER;
						break;
				}
			}
		}

		/// <summary>
		///		Tarefa a ser executada após a execução do programa
		/// </summary>
		public ProgramAfterRunningFlags AfterRunningFlag
		{
			// Checked in order: reboot, then quit, then log off. ProgramReboots is represented by
			// AP_OK_TO_QUIT.
			get
			{
				// Verifica se o SMS obrigará a reiniciar o computador
				if ((ProgramFlags & AP_OK_REBOOT) > 0)
					return ProgramAfterRunningFlags.SMSReboots;

				// Verifica se o programa pode ser encerrado
				if ((ProgramFlags & AP_OK_TO_QUIT) > 0)
					return ProgramAfterRunningFlags.ProgramReboots;

				// Verifica se o SMS obrigará o encerramento da sessão
				if ((ProgramFlags & AP_OK_LOGOFF) > 0)
					return ProgramAfterRunningFlags.SMSLogsOff;

				// Nenhuma ação após a execução
				return ProgramAfterRunningFlags.NoAction;
			}
			// All three after-run bits are cleared first, so only the chosen one remains.
			set
			{
				// Limpa os bits da tarefa após execução
				ProgramFlags &= c_AfterRunningMask;

				// Selecina um novo estado
				switch (value)
				{
					case ProgramAfterRunningFlags.NoAction:
						// Nenhuma ação após a execução
						break;

					case ProgramAfterRunningFlags.ProgramReboots:
						// O próprio programa reinicia o computador
						ProgramFlags |= AP_OK_TO_QUIT;
						break;

					case ProgramAfterRunningFlags.SMSLogsOff:
						// O SMS encerra a sessão do usuário
						ProgramFlags |= AP_OK_LOGOFF;
						break;

					case ProgramAfterRunningFlags.SMSReboots:
						// O SMS reinicia o computador
						ProgramFlags |= AP_OK_REBOOT;
						break;
				}
			}
		}

		/// <summary>
		///		Quando for associado ao computador
		/// </summary>
		public ProgramRunAssignments WhenAssignedToComputer
		{
			get
			{
				// Verifica se o programa será executado para cada usuário
				if ((ProgramFlags & AP_EVERY_USER) > 0)
					return ProgramRunAssignments.RunForEveryUser;

				// Executa apenas uma vez no computador
				return ProgramRunAssignments.RunOnce;
			}
			set
			{
				// Verifica se o programa será executado para cada login de usuário
				if (value == ProgramRunAssignments.RunForEveryUser)
				{
					// RunForEveryUser also forces OnlyRunWhenUserLoggedOn. Choosing RunOnce later
					// does not undo that user requirement.
					ProgramFlags |= AP_EVERY_USER;
					if (UserRequirements != UserRequirementsFlags.OnlyRunWhenUserLoggedOn)
						UserRequirements = UserRequirementsFlags.OnlyRunWhenUserLoggedOn;
				}
				else
					// Programa será executado apenas uma vez
					ProgramFlags &= ~AP_EVERY_USER;
			}
		}

		/// <summary>
		///		Chave de remoção do programa
		/// </summary>
		public string RemovalKey
		{
			get {return m_sRemovalKey;}
			set
			{
				// A non-empty key sets AP_SUPPORT_UNINSTALL, and null or empty clears it. Load
				// assigns the field directly, so the bit stays as stored on the server.
				m_sRemovalKey = value;
				if (m_sRemovalKey != null && m_sRemovalKey.Length > 0)
					ProgramFlags |= AP_SUPPORT_UNINSTALL;
				else
					ProgramFlags &= ~AP_SUPPORT_UNINSTALL;
			}
		}

		/// <summary>
		///		Cria um novo registro de um programa
		/// </summary>
		/// <param name="oProvider">
		///			Modelo SMSProvider que originou este programa
		///		</param>
		/// <param name="oPackage">
		///			Pacote proprietário deste programa
		///		</param>
		/// <param name="sProgramName">
		///			Nome do programa
		///		</param>
		/// <param name="sCommandLine">
		///			Caminho do programa
		///		</param>
		internal SMSProgram(SMSProvider oProvider, SMSPackage oPackage, string sProgramName, string sCommandLine)
		{
			// Armazena as referências
			m_oProvider = oProvider;
			// This constructor creates the program on the server at once; PackageID, ProgramName
			// and CommandLine are the only values sent before the first Put.
			m_oPackage = oPackage;

			// Cria um novo programa
			ManagementObject oProgram = m_oProvider.Connection.CreateInstance("SMS_Program");

			// Fornece as propriedades obrigatórias
			oProgram.SetPropertyValue("PackageID", oPackage.PackageID);
			oProgram.SetPropertyValue("ProgramName", sProgramName);
			oProgram.SetPropertyValue("CommandLine", sCommandLine);

			// Cria o programa
			string sPath = oProgram.Put(new PutOptions(m_oProvider.Context)).RelativePath;
			// The program is re-read so Load sees the values as the server stored them, defaults
			// included.
			oProgram = m_oProvider.Connection.GetObject(sPath, m_oProvider.Context);

			// Atualiza o objeto
			Load(oProgram);
		}

		/// <summary>
		///		Carrega o programa
		/// </summary>
		/// <param name="oProvider">
		///			Modelo SMSProvider que originou este programa
		///		</param>
		/// <param name="oPackage">
		///			Pacote proprietário deste programa
		///		</param>
		/// <param name="oProgram">
		///			Objeto de gerenciamento do programa
		///		</param>
		internal SMSProgram(SMSProvider oProvider, SMSPackage oPackage, ManagementObject oProgram)
		{
			// Prepara as informações de gerenciamento
			m_oProvider = oProvider;
			// Keeps the owning package; its PackageID forms part of this program's key in Save and
			// Delete.
			m_oPackage = oPackage;

			// Carrega o programa
			Load(oProgram);
		}

		/// <summary>
		///		Preenche as propriedades deste objeto
		/// </summary>
		/// <param name="oProgram">
		///			Objeto de gerenciamento do programa
		///		</param>
		private void Load(ManagementObject oProgram)
		{
			// Extrai o nome do programa
			m_sProgramName = (string) oProgram.GetPropertyValue("ProgramName");

			// Extrai a string da chave de remoção
			m_sRemovalKey = (string) oProgram.GetPropertyValue("RemovalKey");

			// Flags de controle do programa
			ProgramFlags = Convert.ToInt32(oProgram.GetPropertyValue("ProgramFlags"));

			// Linha de comando do programa
			CommandLine = (string) oProgram.GetPropertyValue("CommandLine");

			// Comentário do programa
			Comment = (string) oProgram.GetPropertyValue("Comment");

			// Diretório de trabalho
			WorkingDirectory = (string) oProgram.GetPropertyValue("WorkingDirectory");

			// Descrição
			Description = (string) oProgram.GetPropertyValue("Description");

			// Espaço mínimo de disco requerido
			DiskSpaceReq = (string) oProgram.GetPropertyValue("DiskSpaceReq");

			// Duração do programa
			Duration = Convert.ToInt32(oProgram.GetPropertyValue("Duration"));

			// Determina os requisitos para o programa
			Requirements = (string) oProgram.GetPropertyValue("Requirements");

			// Carrega a letra da unidade de rede para mapeamento
			DriveLetter = (string) oProgram.GetPropertyValue("DriveLetter");

			// Caminho do MSI (iProxy)
			MSIFilePath = (string) oProgram.GetPropertyValue("MSIFilePath");

			// Product ID do MSI (iProxy)
			MSIProductID = (string) oProgram.GetPropertyValue("MSIProductID");

			// Carrega a hierarquia de aplicativos
			ApplicationHierarchy = (string) oProgram.GetPropertyValue("ApplicationHierarchy");

			// Informações para o dispositivo atual
			DeviceFlags = Convert.ToInt32(oProgram.GetPropertyValue("DeviceFlags"));

			// Carrega o ID e nome do programa dependente
			string sDependentProgram;
			// The stored form is "PackageID;;ProgramName", as Save writes it. For example,
			// "ABC00001;;Setup" has ';' at index 8, so the package is "ABC00001" and the name
			// starts at index 10, giving "Setup".
			sDependentProgram = (string) oProgram.GetPropertyValue("DependentProgram");

			if (sDependentProgram == null || sDependentProgram.Length == 0)
				DependentProgram = null;
			else
			{
				// Separa a string
				int iPos = sDependentProgram.IndexOf(";");
				string sPackageID = sDependentProgram.Substring(0, iPos);
				string sName = sDependentProgram.Substring(iPos + 2);

				// Busca o pacote
				SMSPackage oDependentPackage = null;
				try {oDependentPackage = m_oProvider.Packages.Get(sPackageID);} catch (ManagementException) {}
				// When the package is not found, the dependent program is left null.
				if (oDependentPackage == null)
					DependentProgram = null;
				else
				{
					// Busca o programa
					DependentProgram = oDependentPackage.Programs.Get(sName);
				}
			}	

			// Limpa a coleção de plataformas suportadas
			m_cSupportedPlatforms.Clear();

			// Alguma plataforma suportada?
			object oValue = oProgram.GetPropertyValue("SupportedOperatingSystems");
			// A null value means no platform list, and the collection stays empty after the Clear.
			if (oValue != null)
			{
				// Carrega a coleção de plataformas suportadas
				foreach (ManagementBaseObject oOSDetails in (Array) oValue)
				{
					// Obtém todas as propriedades desta plataforma
					string sMaxVersion = (string) oOSDetails.GetPropertyValue("MaxVersion");
					// Each embedded SMS_OS_Details is copied into a plain entry, so later edits
					// touch only the local collection until Save.
					string sMinVersion = (string) oOSDetails.GetPropertyValue("MinVersion");
					string sName = (string) oOSDetails.GetPropertyValue("Name");
					string sPlatform = (string) oOSDetails.GetPropertyValue("Platform");

					// Cria uma nova entrada na lista
					m_cSupportedPlatforms.Add(new SMSSupportedPlatform(sMaxVersion, sMinVersion, sName, sPlatform));
				}
			}
		}

		/// <summary>
		///		Salva este programa
		/// </summary>
		public void Save()
		{
			// Obtém o programa através do pacote e do nome
			string sPath = "SMS_Program.PackageID=\"" + m_oPackage.PackageID + "\",ProgramName=\"" + SDKHelper.EscapeWMIString(m_sProgramName) + "\"";
			// The key path quotes both parts, for example PackageID ABC00001 and name Setup give
			// SMS_Program.PackageID="ABC00001",ProgramName="Setup".
			ManagementObject oProgram = m_oProvider.Connection.GetObject(sPath, m_oProvider.Context);

			// Atualiza as propriedades
			oProgram.SetPropertyValue("RemovalKey", m_sRemovalKey);
			oProgram.SetPropertyValue("ApplicationHierarchy", ApplicationHierarchy);
			oProgram.SetPropertyValue("CommandLine", CommandLine);
			oProgram.SetPropertyValue("Comment", Comment);
			oProgram.SetPropertyValue("Description", Description);
			oProgram.SetPropertyValue("DeviceFlags", DeviceFlags);
			oProgram.SetPropertyValue("DiskSpaceReq", DiskSpaceReq);
			oProgram.SetPropertyValue("DriveLetter", DriveLetter);
			oProgram.SetPropertyValue("Duration", Duration);
			oProgram.SetPropertyValue("MSIFilePath", MSIFilePath);
			oProgram.SetPropertyValue("MSIProductID", MSIProductID);
			oProgram.SetPropertyValue("ProgramFlags", ProgramFlags);
			oProgram.SetPropertyValue("Requirements", Requirements);
			oProgram.SetPropertyValue("WorkingDirectory", WorkingDirectory);

			// Configura o programa dependente
			if (DependentProgram == null)
				oProgram.SetPropertyValue("DependentProgram", "");
			else
			{
				// Formata a string para o SMS
				string sPack = DependentProgram.OwnerPackage.PackageID + ";;" + DependentProgram.ProgramName;
				// Uses the same "PackageID;;ProgramName" form that Load splits.
				oProgram.SetPropertyValue("DependentProgram", sPack);
			}

			// Deve configurar as plataformas suportadas?
			if (m_cSupportedPlatforms.Count > 0)
			{
				// Aloca o vetor com o mesmo número de entradas que a lista
				ManagementBaseObject[] oArray = new ManagementBaseObject[m_cSupportedPlatforms.Count];

				// Alimenta o vetor com cada plataforma suportada
				for (int i = 0; i < m_cSupportedPlatforms.Count; i++)
				{
					// Obtém a entrada correspondente
					SMSSupportedPlatform cPlataform = m_cSupportedPlatforms[i];

					// Cria uma nova instância
					ManagementBaseObject oOSDetails = m_oProvider.Connection.CreateInstance("SMS_OS_Details");
					// A new embedded SMS_OS_Details is built for each entry. An empty collection
					// is saved as null, which Load reads back as no platforms.
					oOSDetails.SetPropertyValue("MaxVersion", cPlataform.MaxVersion);
					oOSDetails.SetPropertyValue("MinVersion", cPlataform.MinVersion);
					oOSDetails.SetPropertyValue("Name", cPlataform.Name);
					oOSDetails.SetPropertyValue("Platform", cPlataform.Platform);

					// Insere a plataforma no vetor
					oArray[i] = oOSDetails;
				}

				// Configura o vetor de plataformas
				oProgram.SetPropertyValue("SupportedOperatingSystems", oArray);
			}
			else
				oProgram.SetPropertyValue("SupportedOperatingSystems", null);

			// Atualiza o programa
			oProgram.Put(new PutOptions(m_oProvider.Context));
		}

		/// <summary>
		///		Apaga o programa
		/// </summary>
		public void Delete()
		{
			// Obtém o caminho para o programa
			string sPath = "SMS_Program.PackageID=\"" + m_oPackage.PackageID + "\",ProgramName=\"" + SDKHelper.EscapeWMIString(m_sProgramName) + "\"";

			// Remove o objeto
			m_oProvider.Connection.DeleteObject(sPath, m_oProvider.Context);
		}
	}
}
