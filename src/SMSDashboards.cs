namespace Microsoft.SystemsManagementServer.Automation
{
	using System.Collections;
	using System.Management;

	/// <summary>
	///		Coleção de modelos de relatórios (dashboards)
	/// </summary>
	public class SMSDashboards : System.Collections.IEnumerable
	{
		/// <summary>
		///		Modelo SMSProvider que originou os modelos de relatórios
		/// </summary>
		private SMSProvider m_oProvider = null;

		/// <summary>
		///		Construtor da coleção de modelos de relatórios
		/// </summary>
		/// <param name="oProvider">
		///			Modelo SMSProvider que originou os modelos de relatórios
		///		</param>
		internal SMSDashboards(SMSProvider oProvider)
		{
			// Every dashboard created or read by this collection uses this provider.
			m_oProvider = oProvider;
		}

		/// <summary>
		///		Cria um novo modelo de relatório
		/// </summary>
		/// <param name="sName">
		///			Nome do modelo
		///		</param>
		public Microsoft.SystemsManagementServer.Automation.SMSDashboard Create(string sName)
		{
			// Creates the dashboard on the server immediately, not when Save is called.
			return new SMSDashboard(m_oProvider, sName);
		}

		/// <summary>
		///		Obtém um modelo de relatório a partir de um identificador
		/// </summary>
		/// <param name="iDashboardID">
		///			Identificador do modelo
		///		</param>
		public Microsoft.SystemsManagementServer.Automation.SMSDashboard Get(int iDashboardID)
		{
			// Obtém o modelo através do identificador
			string sPath = "SMS_ReportDashboard.DashboardID=" + iDashboardID;
			// Key path built from the ID, for example 7 gives "SMS_ReportDashboard.DashboardID=7".
			ManagementObject oDashboard = m_oProvider.Connection.GetObject(sPath, m_oProvider.Context);

			// Retorna o modelo encontrado
			return new SMSDashboard(m_oProvider, oDashboard);
		}

		/// <summary>
		///		Remove um modelo de relatório
		/// </summary>
		/// <param name="oDashboard">
		///			Modelo a ser removido
		///		</param>
		public void Delete(SMSDashboard oDashboard)
		{
			// Forwards to the dashboard, which deletes it by its own ID.
			oDashboard.Delete();
		}

		/// <summary>
		///		Retorna um enumerador sobre os modelos
		/// </summary>
		public IEnumerator GetEnumerator()
		{
			// Prepara a lista de modelos
			ArrayList oDashboards = new ArrayList();

			// Itera sobre todos os modelos retornados
			ManagementObjectCollection oResults = m_oProvider.Connection.ExecuteQuery("SELECT * FROM SMS_ReportDashboard");
			// Every call runs the query again and wraps every result before returning, so the
			// enumerator walks a snapshot taken at that moment.
			foreach (ManagementObject oDashboard in oResults)
			{
				// Cria o modelo
				SMSDashboard cDashboard = new SMSDashboard(m_oProvider, oDashboard);

				// Adiciona à lista de modelos
				oDashboards.Add(cDashboard);
			}

			// Retorna um objeto que pode numerar a coleção de modelos
			IEnumerator oEnum = oDashboards.GetEnumerator();
			return oEnum;
		}
	}
}
