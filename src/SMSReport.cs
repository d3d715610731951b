namespace Microsoft.SystemsManagementServer.Automation
{
	using System;
	using System.Management;

	/// <summary>
	///		Fornece informações sobre o relatório
	/// </summary>
	public class SMSReport
	{
		/// <summary>
		///		ID do relatório
		/// </summary>
		private int m_iReportID;
		/// <summary>
		///		Chave de segurança do relatório
		/// </summary>
		private string m_sSecurityKey;
		/// <summary>
		///		Consulta SQL do relatório
		/// </summary>
		private string m_sSQLQuery;

		/// <summary>
		///		Modelo SMSProvider que originou este relatório
		/// </summary>
		private SMSProvider m_oProvider = null;

		/// <summary>
		///		Provedor que originou este relatório
		/// </summary>
		public Microsoft.SystemsManagementServer.Automation.SMSProvider Provider
		{
			// Returns the provider passed to the constructor; every server call of this report
			// goes through it.
			get {return m_oProvider;}
		}

		/// <summary>
		///		Nome do relatório
		/// </summary>
		public string Name;
		/// <summary>
		///		Categoria do relatório
		/// </summary>
		public string Category;
		/// <summary>
		///		Ativa a exibição deste relatório na tela de informações do computador
		/// </summary>
		public bool DisplayInComputerDetails;
		/// <summary>
		///		Comentário do relatório
		/// </summary>
		public string Comment;

		/// <summary>
		///		ID do relatório
		/// </summary>
		public int ReportID
		{
			// ReportID is read only; it is the key used by Save, Delete and the lazy load.
			get {return m_iReportID;}
		}

		/// <summary>
		///		A atualização automática do relatório está habilitada
		/// </summary>
		public bool RefreshReportAutomatically;
		/// <summary>
		///		Intervalo de atualização dos dados deste relatório
		/// </summary>
		public int RefreshInterval;

		private SMSReportInstancePermissions m_oSecurity = null;
		
		/// <summary>
		///		Informações de segurança para a instância deste relatório
		/// </summary>
		public SMSReportInstancePermissions Security
		{
			get
			{
				// Built once on first access from the SecurityKey captured by Load, then cached; a
				// later Load does not rebuild it.
				if (m_oSecurity == null)
					m_oSecurity = new SMSReportInstancePermissions(m_oProvider, m_sSecurityKey);
				return m_oSecurity;
			}
		}

		/// <summary>
		///		O relatório deve apresentar um gráfico
		/// </summary>
		public bool ProvideChartForReport;
		/// <summary>
		///		Tipo de gráfico utilizado no relatório
		/// </summary>
		public ReportChartTypes ChartType;
		/// <summary>
		///		Título do gráfico
		/// </summary>
		public string ChartTitle;
		/// <summary>
		///		Eixo X
		/// </summary>
		public int XAxisColumn;
		/// <summary>
		///		Rótulo do eixo X
		/// </summary>
		public string XAxisLabel;
		/// <summary>
		///		Eixo Y
		/// </summary>
		public int YAxisColumn;
		/// <summary>
		///		Rótulo do eixo Y
		/// </summary>
		public string YAxisLabel;
		/// <summary>
		///		Tipo de link neste relatório
		/// </summary>
		public ReportLinkTypes LinkType;
		/// <summary>
		///		Endereço web ligado deste relatório
		/// </summary>
		public string LinkURL;
		/// <summary>
		///		Coluna que contém o nome do computador para o link deste relatório
		/// </summary>
		public int ComputerNameColumn;
		/// <summary>
		///		Coluna que contém o ID de registro para o link deste relatório
		/// </summary>
		public int RecordIDColumn;
		/// <summary>
		///		ID do relatório ligado neste relatório
		/// </summary>
		public int LinkedReportID;
		/// <summary>
		///		IDs de coluna para o link deste relatório
		/// </summary>
		public int[] LinkedReportColumns;
		
		/// <summary>
		///		Informações sobre um relatório
		/// </summary>
		/// <param name="oProvider">
		///			Modelo SMSProvider que originou este relatório
		///		</param>
		/// <param name="sName">
		///			Nome do relatório
		///		</param>
		/// <param name="sCategory">
		///			Categoria do relatório
		///		</param>
		/// <param name="sSQLQuery">
		///			Consulta SQL do relatório
		///		</param>
		internal SMSReport(SMSProvider oProvider, string sName, string sCategory, string sSQLQuery)
		{
			// This constructor creates the SMS_Report on the server at once. Name, Category and
			// SQLQuery are the only values written before the first Put; every other property
			// keeps the server's default.
			m_oProvider = oProvider;

			// Cria um novo relatório
			ManagementObject oReport = m_oProvider.Connection.CreateInstance("SMS_Report");

			// Fornece as propriedades obrigatórias
			oReport.SetPropertyValue("Name", sName);
			oReport.SetPropertyValue("Category", sCategory);
			oReport.SetPropertyValue("SQLQuery", sSQLQuery);

			// Cria o relatório
			string sPath = oReport.Put(new PutOptions(m_oProvider.Context)).RelativePath;
			// Put returns only the new object's relative path. Reading the object back gives the
			// server-assigned ReportID and SecurityKey, which Load needs.
			oReport = m_oProvider.Connection.GetObject(sPath, m_oProvider.Context);

			// Atualiza o objeto
			Load(oReport, true);
		}

		/// <summary>
		///		Informações sobre um relatório existente
		/// </summary>
		/// <param name="oProvider">
		///			Modelo SMSProvider que originou este relatório
		///		</param>
		/// <param name="oReport">
		///			Objeto de gerenciamento do relatório
		///		</param>
		/// <param name="bHasLazyProperties">
		///			<b>true</b> - O objeto contém todas as propriedades
		///		</param>
		internal SMSReport(SMSProvider oProvider, ManagementObject oReport, bool bHasLazyProperties)
		{
			// Memoriza as informações do modelo de gerenciamento
			m_oProvider = oProvider;

			// Carrega o relatório
			Load(oReport, bHasLazyProperties);
		}

		/// <summary>
		///		Informações sobre um relatório existente
		/// </summary>
		/// <param name="oProvider">
		///			Modelo SMSProvider que originou este relatório
		///		</param>
		/// <param name="oReport">
		///			Objeto de gerenciamento do relatório
		///		</param>
		internal SMSReport(SMSProvider oProvider, ManagementObject oReport) : this(oProvider, oReport, false)
		{
		}

		/// <summary>
		///		Preenche as propriedades deste objeto
		/// </summary>
		/// <param name="oReport">
		///			Objeto de gerenciamento do relatório
		///		</param>
		/// <param name="bHasLazyProperties">
		///			<b>true</b> - O objeto contém todas as propriedades
		///		</param>
		private void Load(ManagementObject oReport, bool bHasLazyProperties)
		{
			// ID do relatório
			m_iReportID = Convert.ToInt32(oReport.GetPropertyValue("ReportID"));

			// Chave de segurança
			m_sSecurityKey = (string) oReport.GetPropertyValue("SecurityKey");

			// Nome do relatório
			Name = (string) oReport.GetPropertyValue("Name");

			// Categoria do relatório
			Category = (string) oReport.GetPropertyValue("Category");

			// Exibe o relatório nas informações do computador
			DisplayInComputerDetails = (bool) oReport.GetPropertyValue("MachineDetail");

			// Comentário do relatório
			Comment = (string) oReport.GetPropertyValue("Comment");

			// Obtém o intervalo de atualização automática do relatório
			RefreshInterval = Convert.ToInt32(oReport.GetPropertyValue("RefreshInterval"));

			// A atualização automática dos dados deste relatório está habilitado?
			RefreshReportAutomatically = !(RefreshInterval == 0);

			// O relatório tem um gráfico?
			object oValue;
			// A null GraphType means the report has no chart. ChartType is only assigned when a
			// value exists, so otherwise it keeps whatever it held before.
			oValue = oReport.GetPropertyValue("GraphType");
			ProvideChartForReport = !(oValue == null);

			// Tipo de gráfico empregado
			if (oValue != null)
				ChartType = (ReportChartTypes) Convert.ToInt32(oValue);

			// Título do gráfico
			ChartTitle = (string) oReport.GetPropertyValue("GraphCaption");

			// Coluna do eixo X
			XAxisColumn = Convert.ToInt32(oReport.GetPropertyValue("GraphXCol"));

			// Rótulo do eixo X
			XAxisLabel = (string) oReport.GetPropertyValue("XColLabel");

			// Coluna do eixo Y
			YAxisColumn = Convert.ToInt32(oReport.GetPropertyValue("GraphYCol"));

			// Rótulo do eixo Y
			YAxisLabel = (string) oReport.GetPropertyValue("YColLabel");

			// Informações sobre o link para um relatório externo
			object oURL = oReport.GetPropertyValue("DrillThroughURL");
			// All drill-through values are read up front; the flag checks below decide which one
			// becomes the link.
			object oPath = oReport.GetPropertyValue("DrillThroughReportPath");
			object oReportID = oReport.GetPropertyValue("DrillThroughReportID");
			object oColumns = oReport.GetPropertyValue("DrillThroughColumns");

			// Obtém os sinalizadores de link
			bool bComputerDetails = (bool) oReport.GetPropertyValue("MachineSource");
			bool bStatusMessageDetails = (bool) oReport.GetPropertyValue("StatusMessageDetailSource");

			// Carrega os IDs de coluna para o link
			Array aIDs = (Array) oColumns;
			// A null DrillThroughColumns becomes an empty array.
			int[] aColIDs = ArrayToIntArray(aIDs);

			// Seleciona o tipo de link deste relatório
			LinkType = ReportLinkTypes.NoLink;
			// These defaults describe the NoLink case and overwrite values from any earlier Load.
			// LinkedReportColumns is not reset here and changes only in the report-link branch.
			ComputerNameColumn = 1;
			RecordIDColumn = 1;
			LinkURL = "";
			LinkedReportID = 0;

			// Precedence is computer details, then status message details, then URL, then linked
			// report; only the first match is kept. Save clears every link property before
			// writing, so only that one type goes back.
			if (bComputerDetails)
			{
				LinkType = ReportLinkTypes.LinkToComputerDetails;
				// Only the first column of the list is used for this link type.
				ComputerNameColumn = aColIDs[0];
			}
			else if (bStatusMessageDetails)
			{
				LinkType = ReportLinkTypes.LinkToStatusMessageDetails;
				// Same single-column rule as the computer details link.
				RecordIDColumn = aColIDs[0];
			}
			else if (oURL != null)
			{
				LinkType = ReportLinkTypes.LinkToURL;
				LinkURL = (string) oURL;
			}
			else if (oPath != null)
			{
				LinkType = ReportLinkTypes.LinkToReport;
				// The branch is chosen by the presence of the report path, but the ID comes from
				// DrillThroughReportID.
				LinkedReportID = Convert.ToInt32(oReportID);
				LinkedReportColumns = aColIDs;
			}

			// Atualiza as propriedades preguiçosas
			if (bHasLazyProperties)
				LoadLazyProperties(oReport);
		}

		/// <summary>
		///		Preenche as propriedades preguiçosas
		/// </summary>
		/// <param name="oReport">
		///			Objeto de gerenciamento do relatório
		///		</param>
		private void LoadLazyProperties(ManagementObject oReport)
		{
			// Consulta SQL
			m_sSQLQuery = (string) oReport.GetPropertyValue("SQLQuery");
			// Marks the lazy data as present so the SQLQuery getter makes no further server read.
			m_bLazyPropertiesLoaded = true;
		}

		/// <summary>
		///		Determina se as propriedades preguiçosas foram carregadas
		/// </summary>
		private bool m_bLazyPropertiesLoaded = false;

		/// <summary>
		///		Garante que as propriedades preguiçosas foram carregadas
		/// </summary>
		private void EnsureLazyPropertiesLoaded()
		{
			// Carrega as propriedades preguiçosas
			if (!m_bLazyPropertiesLoaded)
			{
				// Obtém o objeto
				string sPath = "SMS_Report.ReportID=" + m_iReportID;
				// Reads the full object by its key path, for example ReportID 42 gives
				// "SMS_Report.ReportID=42".
				ManagementObject oReport = m_oProvider.Connection.GetObject(sPath, m_oProvider.Context);
				LoadLazyProperties(oReport);
			}
		}

		/// <summary>
		///		Consulta SQL do relatório
		/// </summary>
		public string SQLQuery
		{
			// The first read may cost a server round trip when the object was built without lazy
			// properties.
			get
			{
				EnsureLazyPropertiesLoaded();
				return m_sSQLQuery;
			}
			// The lazy load runs first, so it cannot later replace the value set here.
			set {EnsureLazyPropertiesLoaded(); m_sSQLQuery = value;}
		}

		/// <summary>
		///		Salva as configurações do relatório
		/// </summary>
		public void Save()
		{
			// Obtém o relatório através do ID
			string sPath = "SMS_Report.ReportID=" + m_iReportID;
			// Save re-reads the stored object by ReportID and overwrites every field below with
			// this object's values, so changes made elsewhere since Load are replaced.
			ManagementObject oReport = m_oProvider.Connection.GetObject(sPath, m_oProvider.Context);

			// Atualiza as propriedades
			oReport.SetPropertyValue("Name", Name);
			oReport.SetPropertyValue("Category", Category);
			oReport.SetPropertyValue("MachineDetail", DisplayInComputerDetails);
			oReport.SetPropertyValue("Comment", Comment);
			// Read through the property so the query is loaded before it is written back.
			oReport.SetPropertyValue("SQLQuery", SQLQuery);
			// When automatic refresh is off, 0 is stored. Load maps 0 back to off, so the local
			// RefreshInterval is not kept across a reload.
			if (!RefreshReportAutomatically)
				oReport.SetPropertyValue("RefreshInterval", 0);
			else
				oReport.SetPropertyValue("RefreshInterval", RefreshInterval);

			// Parâmetros do gráfico
			if (!ProvideChartForReport)
				oReport.SetPropertyValue("GraphType", null);
			else
				oReport.SetPropertyValue("GraphType", (int) ChartType);
				
			// Chart caption, columns and labels are written even when the report has no chart.
			oReport.SetPropertyValue("GraphCaption", ChartTitle);
			oReport.SetPropertyValue("GraphXCol", XAxisColumn);
			oReport.SetPropertyValue("XColLabel", XAxisLabel);
			oReport.SetPropertyValue("GraphYCol", YAxisColumn);
			oReport.SetPropertyValue("YColLabel", YAxisLabel);

			// Reinicia os dados do link
			oReport.SetPropertyValue("DrillThroughURL", null);
			oReport.SetPropertyValue("DrillThroughReportPath", null);
			oReport.SetPropertyValue("DrillThroughReportID", null);
			oReport.SetPropertyValue("DrillThroughColumns", new int[0]);
			oReport.SetPropertyValue("MachineSource", false);
			oReport.SetPropertyValue("StatusMessageDetailSource", false);

			// Configura o link do relatório
			switch (LinkType)
			{
				case ReportLinkTypes.LinkToComputerDetails:
				// Exibe as informações do computador
				oReport.SetPropertyValue("MachineSource", true);
				// The link column is stored as a one-element array, matching what Load reads back
				// from index 0.
				oReport.SetPropertyValue("DrillThroughColumns", new int[] {ComputerNameColumn});
				break;

				case ReportLinkTypes.LinkToStatusMessageDetails:
				// Exibe informações de mensagem de status
				oReport.SetPropertyValue("StatusMessageDetailSource", true);
				oReport.SetPropertyValue("DrillThroughColumns", new int[] {RecordIDColumn});
				break;

				case ReportLinkTypes.LinkToURL:
				// Endereço web ligado
				oReport.SetPropertyValue("DrillThroughURL", LinkURL);
				break;

				case ReportLinkTypes.LinkToReport:
				// Relatório ligado
				oReport.SetPropertyValue("DrillThroughReportPath", "SMS_Report.ReportID=" + LinkedReportID);
				oReport.SetPropertyValue("DrillThroughReportID", LinkedReportID);
				oReport.SetPropertyValue("DrillThroughColumns", LinkedReportColumns);
				break;

				case ReportLinkTypes.NoLink:
				// Sem links
				break;
			}

			// Atualiza o relatório
			oReport.Put(new PutOptions(m_oProvider.Context));
		}

		/// <summary>
		///		Remove o relatório
		/// </summary>
		public void Delete()
		{
			// Obtém o caminho para o relatório
			string sPath = "SMS_Report.ReportID=" + m_iReportID;

			// Remove o objeto
			m_oProvider.Connection.DeleteObject(sPath, m_oProvider.Context);
		}

		/// <summary>
		///		Converte um vetor COM para um vetor de inteiros
		/// </summary>
		/// <param name="aValues">
		///			Vetor que representa os valores
		///		</param>
		private int[] ArrayToIntArray(Array aValues)
		{
			// Prepara o vetor de saída
			if (aValues == null) return new int[0];

			// Aloca o vetor
			int[] aReturn = new int[aValues.GetUpperBound(0) + 1];

			// Converte de vetor COM para vetor de inteiros
			for (int i = 0; i <= aValues.GetUpperBound(0); i++)
			{
				// Obtém o valor
				object oValue = aValues.GetValue(i);

				// Converte para inteiro
				aReturn[i] = Convert.ToInt32(oValue);
			}

			// Retorna os resultados
			return aReturn;
		}
	}
}
