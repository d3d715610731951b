// Stand-in for WMI and the site's provider (see README.md): the WQL the library sends.
// SELECT *, a property list or alias.*; FROM class [AS alias]; INNER JOIN class AS b ON a.p = b.q;
// WHERE comparisons (=, != and LIKE) joined by AND and OR, AND binding tighter, over qualified or
// bare property names, double- or single-quoted strings with \" and \\ escapes, bare numbers and
// TRUE/FALSE. Keywords in any case.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Text.RegularExpressions;

namespace System.Management
{
	internal sealed class Wql
	{
		#region Parsed query
		private sealed class Token
		{
			public char Kind; // i: name, s: string, n: number, p: punctuation or operator
			public string Text;
		}

		private sealed class Operand
		{
			public string Qualifier;
			public string Name;
			public bool IsLiteral;
			public object Literal;
		}

		private sealed class Condition
		{
			public Operand Left;
			public string Operator;
			public Operand Right;
		}

		private static readonly string[] s_aKeywords = { "SELECT", "FROM", "AS", "INNER", "JOIN", "ON", "WHERE", "AND", "OR", "LIKE" };

		private string m_sQuery;
		private List<Token> m_alTokens = new List<Token>();
		private int m_iPos = 0;
		private string m_sProjectionAlias = null;
		private List<Operand> m_alColumns = new List<Operand>();
		private string m_sClass, m_sAlias, m_sJoinClass, m_sJoinAlias;
		private Condition m_oOn = null;
		private List<List<Condition>> m_alWhere = new List<List<Condition>>(); // OR of ANDs
		#endregion

		#region Run
		/// <summary>
		/// The objects a query selects, as the context sees them: for alias.* those of that alias,
		/// otherwise those of the FROM class.
		/// </summary>
		public static List<ManagementBaseObject> Run(Repository oRepository, string sNamespace, string sQuery, ManagementNamedValueCollection oContext)
		{
			Wql oQuery = new Wql(sQuery);
			CimClass oClass = oRepository.Schema.Find(oQuery.m_sClass);
			CimClass oJoinClass = oQuery.m_sJoinClass == null ? null : oRepository.Schema.Find(oQuery.m_sJoinClass);
			foreach (Operand oColumn in oQuery.m_alColumns)
				oQuery.Check(oColumn, oClass, oJoinClass);
			List<Condition> alConditions = new List<Condition>();
			oQuery.m_alWhere.ForEach(alConditions.AddRange);
			if (oQuery.m_oOn != null)
				alConditions.Add(oQuery.m_oOn);
			foreach (Condition oCondition in alConditions)
			{
				oQuery.Check(oCondition.Left, oClass, oJoinClass);
				oQuery.Check(oCondition.Right, oClass, oJoinClass);
			}

			List<ManagementBaseObject> alResults = new List<ManagementBaseObject>();
			foreach (ManagementBaseObject oRow in oRepository.Rows(sNamespace, oQuery.m_sClass, oContext))
			{
				List<ManagementBaseObject[]> alBindings = new List<ManagementBaseObject[]>();
				if (oJoinClass == null)
					alBindings.Add(new ManagementBaseObject[] { oRow, null });
				else
					foreach (ManagementBaseObject oJoined in oRepository.Rows(sNamespace, oQuery.m_sJoinClass, oContext))
						if (oQuery.Test(oQuery.m_oOn, new ManagementBaseObject[] { oRow, oJoined }))
							alBindings.Add(new ManagementBaseObject[] { oRow, oJoined });
				foreach (ManagementBaseObject[] aBinding in alBindings)
					if (oQuery.m_alWhere.Count == 0 || oQuery.m_alWhere.Exists(a => a.TrueForAll(c => oQuery.Test(c, aBinding))))
						alResults.Add(oQuery.IsJoinName(oQuery.m_sProjectionAlias) ? aBinding[1] : aBinding[0]);
			}
			return alResults;
		}

		private bool IsMainName(string sName)
		{
			return sName != null && (string.Equals(sName, m_sClass, StringComparison.OrdinalIgnoreCase) || string.Equals(sName, m_sAlias, StringComparison.OrdinalIgnoreCase));
		}

		private bool IsJoinName(string sName)
		{
			return sName != null && m_sJoinClass != null && (string.Equals(sName, m_sJoinClass, StringComparison.OrdinalIgnoreCase) || string.Equals(sName, m_sJoinAlias, StringComparison.OrdinalIgnoreCase));
		}

		/// <summary>
		/// A name must belong to the class it is qualified with, or to one of the two classes.
		/// </summary>
		private void Check(Operand oOperand, CimClass oClass, CimClass oJoinClass)
		{
			if (oOperand.IsLiteral)
				return;
			bool bFound;
			if (IsMainName(oOperand.Qualifier))
				bFound = oOperand.Name == "*" || oClass.Has(oOperand.Name);
			else if (IsJoinName(oOperand.Qualifier))
				bFound = oOperand.Name == "*" || oJoinClass.Has(oOperand.Name);
			else
				bFound = oOperand.Qualifier == null && (oClass.Has(oOperand.Name) || (oJoinClass != null && oJoinClass.Has(oOperand.Name)));
			if (!bFound)
				throw new ManagementException(ManagementStatus.InvalidQuery, (oOperand.Qualifier == null ? "" : oOperand.Qualifier + ".") + oOperand.Name + " in " + m_sQuery);
		}

		private object Value(Operand oOperand, ManagementBaseObject[] aBinding)
		{
			if (oOperand.IsLiteral)
				return oOperand.Literal;
			ManagementBaseObject oSource = aBinding[0];
			if (IsJoinName(oOperand.Qualifier) || (oOperand.Qualifier == null && !oSource.m_oClass.Has(oOperand.Name)))
				oSource = aBinding[1];
			return oSource.GetPropertyValue(oOperand.Name);
		}

		private bool Test(Condition oCondition, ManagementBaseObject[] aBinding)
		{
			object oLeft = Value(oCondition.Left, aBinding);
			object oRight = Value(oCondition.Right, aBinding);
			// As in WQL, a comparison with NULL is never true.
			if (oLeft == null || oRight == null)
				return false;
			if (oCondition.Operator == "LIKE")
				return Like(Convert.ToString(oLeft, CultureInfo.InvariantCulture), Convert.ToString(oRight, CultureInfo.InvariantCulture));
			return Equal(oLeft, oRight) == (oCondition.Operator == "=");
		}

		/// <summary>
		/// Booleans compare with TRUE/FALSE text, numbers numerically, all else as text without
		/// regard to case.
		/// </summary>
		private static bool Equal(object oLeft, object oRight)
		{
			if (oLeft is bool || oRight is bool)
			{
				bool bLeft, bRight;
				return ToBool(oLeft, out bLeft) && ToBool(oRight, out bRight) && bLeft == bRight;
			}
			decimal dLeft, dRight;
			if (ToNumber(oLeft, out dLeft) && ToNumber(oRight, out dRight) && !(oLeft is string && oRight is string))
				return dLeft == dRight;
			return string.Equals(Convert.ToString(oLeft, CultureInfo.InvariantCulture), Convert.ToString(oRight, CultureInfo.InvariantCulture), StringComparison.OrdinalIgnoreCase);
		}

		/// <summary>
		/// % stands for any run of characters and _ for one; case is not regarded.
		/// </summary>
		private static bool Like(string sValue, string sPattern)
		{
			// LIKE here knows only % and _. Every other character, [ and ^ included, is escaped
			// and must match literally, unlike WQL, whose LIKE also accepts [ ] character sets and
			// ranges and ^ for a character not in them.
			string sRegex = "^" + Regex.Escape(sPattern).Replace("%", ".*").Replace("_", ".") + "$";
			return Regex.IsMatch(sValue, sRegex, RegexOptions.IgnoreCase | RegexOptions.Singleline);
		}

		private static bool ToBool(object oValue, out bool bValue)
		{
			if (oValue is bool)
			{
				bValue = (bool) oValue;
				return true;
			}
			return bool.TryParse(Convert.ToString(oValue, CultureInfo.InvariantCulture), out bValue);
		}

		private static bool ToNumber(object oValue, out decimal dValue)
		{
			if (oValue is string)
				return decimal.TryParse((string) oValue, NumberStyles.Integer, CultureInfo.InvariantCulture, out dValue);
			if (oValue is long || oValue is int || oValue is uint)
			{
				dValue = Convert.ToDecimal(oValue, CultureInfo.InvariantCulture);
				return true;
			}
			dValue = 0;
			return false;
		}
		#endregion

		#region Parse
		private Wql(string sQuery)
		{
			m_sQuery = sQuery;
			Tokenize();
			Expect("SELECT");
			if (!Take("*"))
			{
				do
				{
					Operand oColumn = Name();
					if (oColumn.Name == "*")
						m_sProjectionAlias = oColumn.Qualifier;
					else
						m_alColumns.Add(oColumn);
				}
				while (Take(","));
			}
			Expect("FROM");
			m_sClass = Identifier();
			m_sAlias = Alias();
			if (Take("INNER"))
			{
				Expect("JOIN");
				m_sJoinClass = Identifier();
				m_sJoinAlias = Alias();
				Expect("ON");
				m_oOn = Comparison();
			}
			if (Take("WHERE"))
			{
				do
				{
					List<Condition> alAnd = new List<Condition>();
					do alAnd.Add(Comparison());
					while (Take("AND"));
					m_alWhere.Add(alAnd);
				}
				while (Take("OR"));
			}
			if (m_iPos < m_alTokens.Count)
				Fail();
			if (m_sProjectionAlias != null && !IsMainName(m_sProjectionAlias) && !IsJoinName(m_sProjectionAlias))
				Fail();
		}

		private void Fail()
		{
			throw new ManagementException(ManagementStatus.InvalidQuery, m_sQuery);
		}

		/// <summary>
		/// Characters such as &lt;, &gt;, ( and ) are not tokens in this stub. A query using &lt;,
		/// &gt;, &lt;=, &gt;=, &lt;&gt; or parentheses fails with InvalidQuery, while WMI's WQL
		/// accepts them.
		/// </summary>
		private void Tokenize()
		{
			string s = m_sQuery;
			int i = 0;
			while (i < s.Length)
			{
				char c = s[i];
				Token oToken = new Token();
				if (char.IsWhiteSpace(c))
				{
					i++;
					continue;
				}
				if (char.IsLetter(c) || c == '_')
				{
					int iStart = i;
					while (i < s.Length && (char.IsLetterOrDigit(s[i]) || s[i] == '_')) i++;
					oToken.Kind = 'i';
					oToken.Text = s.Substring(iStart, i - iStart);
				}
				else if (char.IsDigit(c) || (c == '-' && i + 1 < s.Length && char.IsDigit(s[i + 1])))
				{
					int iStart = i++;
					while (i < s.Length && char.IsDigit(s[i])) i++;
					oToken.Kind = 'n';
					oToken.Text = s.Substring(iStart, i - iStart);
				}
				else if (c == '"' || c == '\'')
				{
					StringBuilder sbText = new StringBuilder();
					for (i++; i < s.Length && s[i] != c; i++)
					{
						if (s[i] == '\\' && i + 1 < s.Length)
							i++;
						sbText.Append(s[i]);
					}
					if (i >= s.Length)
						Fail();
					i++;
					oToken.Kind = 's';
					oToken.Text = sbText.ToString();
				}
				else if (c == '!' && i + 1 < s.Length && s[i + 1] == '=')
				{
					oToken.Kind = 'p';
					oToken.Text = "!=";
					i += 2;
				}
				else if ("=*,.".IndexOf(c) >= 0)
				{
					oToken.Kind = 'p';
					oToken.Text = c.ToString();
					i++;
				}
				else
					Fail();
				m_alTokens.Add(oToken);
			}
		}

		private Token Peek()
		{
			return m_iPos < m_alTokens.Count ? m_alTokens[m_iPos] : null;
		}

		private bool Take(string sText)
		{
			Token oToken = Peek();
			if (oToken == null || oToken.Kind == 's' || !string.Equals(oToken.Text, sText, StringComparison.OrdinalIgnoreCase))
				return false;
			m_iPos++;
			return true;
		}

		private void Expect(string sText)
		{
			if (!Take(sText))
				Fail();
		}

		private string Identifier()
		{
			Token oToken = Peek();
			if (oToken == null || oToken.Kind != 'i')
				Fail();
			m_iPos++;
			return oToken.Text;
		}

		private string Alias()
		{
			if (Take("AS"))
				return Identifier();
			Token oToken = Peek();
			if (oToken != null && oToken.Kind == 'i' && Array.IndexOf(s_aKeywords, oToken.Text.ToUpperInvariant()) < 0)
				return Identifier();
			return null;
		}

		private Operand Name()
		{
			Operand oOperand = new Operand();
			oOperand.Name = Identifier();
			if (Take("."))
			{
				oOperand.Qualifier = oOperand.Name;
				oOperand.Name = Take("*") ? "*" : Identifier();
			}
			return oOperand;
		}

		private Operand Term()
		{
			Token oToken = Peek();
			if (oToken == null)
				Fail();
			Operand oOperand = new Operand();
			oOperand.IsLiteral = true;
			if (oToken.Kind == 's')
				oOperand.Literal = oToken.Text;
			else if (oToken.Kind == 'n')
				oOperand.Literal = long.Parse(oToken.Text, CultureInfo.InvariantCulture);
			else if (oToken.Kind == 'i' && (oToken.Text.ToUpperInvariant() == "TRUE" || oToken.Text.ToUpperInvariant() == "FALSE"))
				oOperand.Literal = oToken.Text.ToUpperInvariant() == "TRUE";
			else
				return Name();
			m_iPos++;
			return oOperand;
		}

		/// <summary>
		/// Only =, != and LIKE are accepted. IS NULL, IS NOT NULL and NOT, which WQL allows, fail
		/// here, because the word after the first term is not one of these operators.
		/// </summary>
		private Condition Comparison()
		{
			Condition oCondition = new Condition();
			oCondition.Left = Term();
			Token oToken = Peek();
			if (Take("LIKE"))
				oCondition.Operator = "LIKE";
			else if (oToken == null || oToken.Kind != 'p' || (oToken.Text != "=" && oToken.Text != "!="))
				Fail();
			else
			{
				m_iPos++;
				oCondition.Operator = oToken.Text;
			}
			oCondition.Right = Term();
			return oCondition;
		}
		#endregion
	}
}
