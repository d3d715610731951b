namespace Microsoft.SystemsManagementServer.Automation
{
	using System.Collections;
	using System.Management;

	/// <summary>
	///		Coleção de programas
	/// </summary>
	public class SMSPrograms : System.Collections.IEnumerable
	{
		/// <summary>
		///		Modelo SMSProvider que originou os programas
		/// </summary>
		private SMSProvider m_oProvider = null;
		/// <summary>
		///		Pacote que gerou esta coleção
		/// </summary>
		private SMSPackage m_oPackage = null;

		/// <summary>
		///		Construtor da coleção de programas
		/// </summary>
		/// <param name="oProvider">
		///			Modelo SMSProvider que originou os programas
		///		</param>
		/// <param name="oPackage">
		///			Pacote que gerou esta coleção
		///		</param>
		internal SMSPrograms(SMSProvider oProvider, SMSPackage oPackage)
		{
			// The package gives the PackageID used to build every key path and query in this
			// collection.
			m_oProvider = oProvider;
			m_oPackage = oPackage;
		}

		/// <summary>
		///		Cria um novo programa
		/// </summary>
		/// <param name="sProgramName">
		///			Nome do programa
		///		</param>
		/// <param name="sCommandLine">
		///			Caminho do programa
		///		</param>
		public Microsoft.SystemsManagementServer.Automation.SMSProgram Create(string sProgramName, string sCommandLine)
		{
			// Creates the program on the server immediately.
			return new SMSProgram(m_oProvider, m_oPackage, sProgramName, sCommandLine);
		}

		/// <summary>
		///		Obtém um programa a partir do nome
		/// </summary>
		/// <param name="sProgramName">
		///			Nome do programa a ser retornado
		///		</param>
		public Microsoft.SystemsManagementServer.Automation.SMSProgram Get(string sProgramName)
		{
			// Obtém o programa através do pacote e do nome
			string sPath = "SMS_Program.PackageID=\"" + m_oPackage.PackageID + "\",ProgramName=\"" + SDKHelper.EscapeWMIString(sProgramName) + "\"";
			// The name is placed between quotes in the key path together with the package ID.
			ManagementObject oProgram = m_oProvider.Connection.GetObject(sPath, m_oProvider.Context);

			// Retorna o programa encontrado
			return new SMSProgram(m_oProvider, m_oPackage, oProgram);
		}

		/// <summary>
		///		Deleta um programa
		/// </summary>
		/// <param name="oProgram">
		///			Programa a ser removido
		///		</param>
		public void Delete(SMSProgram oProgram)
		{
			// Forwards to the program, which deletes it by package ID and name.
			oProgram.Delete();
		}

		/// <summary>
		///		Retorna um enumerador sobre os programas
		/// </summary>
		public IEnumerator GetEnumerator()
		{
			// Prepara a lista de programas
			ArrayList oPrograms = new ArrayList();

			// Itera sobre os resultados para criar os programas
			ManagementObjectCollection oResults = m_oProvider.Connection.ExecuteQuery("SELECT * FROM SMS_Program WHERE PackageID=\"" + m_oPackage.PackageID + "\"");
			// Each query result is read again by its relative path before it is wrapped, costing
			// one extra server call per program. The whole list is built before the enumerator is
			// returned.
			foreach (ManagementObject oProgram in oResults)
			{
				// Recupera o objeto de gerenciamento
				string sPath = oProgram.Path.RelativePath;
				ManagementObject oMgmtProgram = m_oProvider.Connection.GetObject(sPath, m_oProvider.Context);

				// Cria o programa
				SMSProgram cProgram = new SMSProgram(m_oProvider, m_oPackage, oMgmtProgram);

				// Adiciona na lista
				oPrograms.Add(cProgram);
			}

			// Retorna um objeto que pode numerar a coleção de programas
			IEnumerator oEnum = oPrograms.GetEnumerator();
			return oEnum;
		}
	}
}
