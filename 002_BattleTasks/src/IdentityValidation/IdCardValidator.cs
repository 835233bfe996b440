using System;
using System.Collections.Generic;
using System.Linq;

namespace IdentityValidation
{
	class IdCardValidator : SingletonTemplate<IdCardValidator>
	{
		/// <summary>
		/// 省份地区身份证号编码对应
		/// 省市自治区身份证号码前2位
		/// </summary>
		private Dictionary<int, string> areaCodes = new Dictionary<int, string>();
		/// <summary>
		/// 余数对应的的身份证校验位
		/// 依次对应 1,0,x,9,8,7,6,5,4,3,2
		/// </summary>
		private int[] checkCodes = new int[] { '1', '0', 'X', '9', '8', '7', '6', '5', '4', '3', '2' };
		/// <summary>
		/// 前17位加权系数
		/// </summary>
		private int[] weights = new int[] {
			7, 9, 10, 5, 8, 4, 2, 1, 6, 3, 7, 9, 10, 5, 8, 4, 2
		};

		public bool IsValidIdNumber(string idNumber)
		{
			char[] chars;
			int weightedSum;
			if (idNumber == null)
			{
				return false;
			}
			if (idNumber.Length != 15 && idNumber.Length != 18)
			{
				return false;
			}
			chars = idNumber.ToUpper().ToCharArray();
			weightedSum = 0;
			for (int index = 0; index < chars.Length; index++)
			{
				// 'X' is accepted only in the last position. The break skips it, so the weighted
				// sum covers just the first 17 digits.
				if (index == (chars.Length - 1) && chars[index] == 'X')
				{
					break;
				}
				if (chars[index] < '0' || chars[index] > '9')
				{
					return false;
				}
				if (index < (chars.Length - 1))
				{
					weightedSum += (chars[index] - '0') * this.weights[index];
				}
			}
			if (!this.areaCodes.ContainsKey(int.Parse(idNumber.Substring(0, 2))))
			{
				return false;
			}
			// A 15-digit number holds a two-digit year at offset 6, read as 19xx. An 18-digit
			// number holds four digits there.
			int year = int.Parse((idNumber.Length == 15) ? ("19" + idNumber.Substring(6, 2)) : idNumber.Substring(6, 4));
			if (year < 1900 || year > DateTime.Now.Year)
			{
				return false;
			}
			int month = int.Parse((idNumber.Length == 15) ? idNumber.Substring(8, 2) : idNumber.Substring(10, 2));
			if (month < 1 || month > 12)
			{
				return false;
			}
			int day = int.Parse((idNumber.Length == 15) ? idNumber.Substring(10, 2) : idNumber.Substring(12, 2));
			// The day check only bounds it to 1..31, so a date like 0231 passes.
			if (day < 1 || day > 31)
			{
				return false;
			}
			if (idNumber.Length == 15)
			{
				return true;
			}
			// Only 18-digit numbers reach here. weightedSum is the weighted sum of the first 17 digits, and
			// the remainder picks the expected character from checkCodes. An 'X' compares by its
			// char code.
			if (chars[chars.Length - 1] != this.checkCodes[weightedSum % 11])
			{
				return false;
			}
			return true;
		}

		public bool IsValidChineseName(string name)
		{
			char[] chars;
			int dotCount;
			if (string.IsNullOrEmpty(name))
			{
				return false;
			}
			chars = ((IEnumerable<char>)name).ToArray();
			dotCount = 0;
			for (int index = 0; index < chars.Length; ++index)
			{
				char ch = chars[index];
				// Code 183 (middle dot) is allowed once, because dotCount counts it. A second dot falls
				// through to the range check and fails.
				if (ch == 183 && dotCount == 0)
				{
					++dotCount;
					continue;
				}
				int code = ch;
				// Only chars from 19968 to 40869 count as Chinese characters here.
				if (code < 19968 || code > 40869)
				{
					return false;
				}
			}
			return true;
		}
	}
}
