namespace Microsoft.SystemsManagementServer.Automation
{
	using System;
	using System.Management;

	/// <summary>
	///		Informações sobre um modelo de relatórios
	/// </summary>
	public class SMSDashboard
	{
		/// <summary>
		///		Identificador do modelo
		/// </summary>
		private int m_iDashboardID;

		/// <summary>
		///		Modelo SMSProvider que originou este modelo
		/// </summary>
		private SMSProvider m_oProvider = null;

		/// <summary>
		///		Provedor que originou este modelo
		/// </summary>
		public Microsoft.SystemsManagementServer.Automation.SMSProvider Provider
		{
			get {return m_oProvider;}
		}

		/// <summary>
		///		Nome do modelo
		/// </summary>
		public string Name;
		/// <summary>
		///		Comentário deste modelo
		/// </summary>
		public string Comment;

		/// <summary>
		///		Identificador do modelo
		/// </summary>
		public int DashboardID
		{
			get {return m_iDashboardID;}
		}

		/// <summary>
		///		Limite a altura das células em pixels
		/// </summary>
		public bool LimitCellHeight;
		/// <summary>
		///		Altura das células em pixels
		/// </summary>
		public int CellHeight;

		/// <summary>
		///		Número de colunas deste modelo
		/// </summary>
		public int DashboardColumns;
		/// <summary>
		///		Listagem de IDs dos relatórios utilizados neste modelo
		/// </summary>
		public int[] ReportIDs;
		
		/// <summary>
		///		Cria um novo modelo de relatório
		/// </summary>
		/// <param name="oProvider">
		///			Modelo SMSProvider que originou este modelo
		///		</param>
		/// <param name="sName">
		///			Nome do modelo
		///		</param>
		internal SMSDashboard(SMSProvider oProvider, string sName)
		{
			// This constructor creates the dashboard on the server at once.
			m_oProvider = oProvider;

			// Cria um novo modelo
			ManagementObject oDashboard = m_oProvider.Connection.CreateInstance("SMS_ReportDashboard");

			// Fornece as propriedades obrigatórias
			oDashboard.SetPropertyValue("Name", sName);
			// These values are written before the first Put: an empty comment, one column and a
			// row limit of 250.
			oDashboard.SetPropertyValue("Comment", "");
			oDashboard.SetPropertyValue("ColumnCount", 1);
			oDashboard.SetPropertyValue("RowVerticalLimit", 250);
			// ReportIDs starts as a one-element array holding 0.
			oDashboard.SetPropertyValue("ReportIDs", new int[1]);

			// Cria o modelo
			string sPath = oDashboard.Put(new PutOptions(m_oProvider.Context)).RelativePath;
			// The object is re-read to obtain the DashboardID assigned by the server.
			oDashboard = m_oProvider.Connection.GetObject(sPath, m_oProvider.Context);

			// Atualiza o objeto
			Load(oDashboard);
		}

		/// <summary>
		///		Informações sobre um modelo existente
		/// </summary>
		/// <param name="oProvider">
		///			Modelo SMSProvider que originou este modelo
		///		</param>
		/// <param name="oDashboard">
		///			Objeto de gerenciamento do modelo
		///		</param>
		internal SMSDashboard(SMSProvider oProvider, ManagementObject oDashboard)
		{
			// Memoriza as informações do modelo de gerenciamento
			m_oProvider = oProvider;

			// Carrega o modelo
			Load(oDashboard);
		}

		/// <summary>
		///		Preenche as propriedades deste objeto
		/// </summary>
		/// <param name="oDashboard">
		///			Objeto de gerenciamento do modelo
		///		</param>
		private void Load(ManagementObject oDashboard)
		{
			// ID do modelo
			m_iDashboardID = Convert.ToInt32(oDashboard.GetPropertyValue("DashboardID"));

			// Nome do modelo
			Name = (string) oDashboard.GetPropertyValue("Name");

			// Número de colunas deste modelo
			DashboardColumns = Convert.ToInt32(oDashboard.GetPropertyValue("ColumnCount"));

			// Comentário do modelo
			Comment = (string) oDashboard.GetPropertyValue("Comment");

			// Carrega a altura das células
			CellHeight = Convert.ToInt32(oDashboard.GetPropertyValue("RowVerticalLimit"));

			// Limita a altura das células?
			LimitCellHeight = !(CellHeight == 0);

			// Carrega os IDs dos relatórios utilizados neste modelo
			Array aIDs = (Array) oDashboard.GetPropertyValue("ReportIDs");
			// A null ReportIDs becomes an empty array.
			ReportIDs = ArrayToIntArray(aIDs);
		}

		/// <summary>
		///		Salva as configurações do modelo de relatório
		/// </summary>
		public void Save()
		{
			// Obtém o modelo através do ID
			string sPath = "SMS_ReportDashboard.DashboardID=" + m_iDashboardID;
			ManagementObject oDashboard = m_oProvider.Connection.GetObject(sPath, m_oProvider.Context);

			// Atualiza as propriedades
			oDashboard.SetPropertyValue("Name", Name);
			oDashboard.SetPropertyValue("ColumnCount", DashboardColumns);
			oDashboard.SetPropertyValue("Comment", Comment);
			// With no height limit, 0 is stored, and Load reads 0 back as no limit, so the local
			// CellHeight is lost on reload.
			if (!LimitCellHeight)
				oDashboard.SetPropertyValue("RowVerticalLimit", 0);
			else
				oDashboard.SetPropertyValue("RowVerticalLimit", CellHeight);
			// The array is written exactly as held, including an empty or null one.
			oDashboard.SetPropertyValue("ReportIDs", ReportIDs);

			// Atualiza o modelo
			oDashboard.Put(new PutOptions(m_oProvider.Context));
		}

		/// <summary>
		///		Remove o modelo de relatório
		/// </summary>
		public void Delete()
		{
			// Obtém o caminho para o modelo
			string sPath = "SMS_ReportDashboard.DashboardID=" + m_iDashboardID;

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
