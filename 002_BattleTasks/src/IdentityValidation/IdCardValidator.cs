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

		public bool IsValidIdNumber(string a)
		{
			char[] b;
			int d;
			if (a == null)
			{
				return false;
			}
			if (a.Length != 15 && a.Length != 18)
			{
				return false;
			}
			b = a.ToUpper().ToCharArray();
			d = 0;
			for (int e = 0; e < b.Length; e++)
			{
				// 'X' is accepted only in the last position. The break skips it, so the weighted
				// sum covers just the first 17 digits.
				if (e == (b.Length - 1) && b[e] == 'X')
				{
					break;
				}
				if (b[e] < '0' || b[e] > '9')
				{
					return false;
				}
				if (e < (b.Length - 1))
				{
					d += (b[e] - '0') * this.weights[e];
				}
			}
			if (!this.areaCodes.ContainsKey(int.Parse(a.Substring(0, 2))))
			{
				return false;
			}
			// A 15-digit number holds a two-digit year at offset 6, read as 19xx. An 18-digit
			// number holds four digits there.
			int i = int.Parse((a.Length == 15) ? ("19" + a.Substring(6, 2)) : a.Substring(6, 4));
			if (i < 1900 || i > DateTime.Now.Year)
			{
				return false;
			}
			int o = int.Parse((a.Length == 15) ? a.Substring(8, 2) : a.Substring(10, 2));
			if (o < 1 || o > 12)
			{
				return false;
			}
			int t = int.Parse((a.Length == 15) ? a.Substring(10, 2) : a.Substring(12, 2));
			// The day check only bounds it to 1..31, so a date like 0231 passes.
			if (t < 1 || t > 31)
			{
				return false;
			}
			if (a.Length == 15)
			{
				return true;
			}
			// Only 18-digit numbers reach here. d is the weighted sum of the first 17 digits, and
			// the remainder picks the expected character from checkCodes. An 'X' compares by its
			// char code.
			if (b[b.Length - 1] != this.checkCodes[d % 11])
			{
				return false;
			}
			return true;
		}

		public bool IsValidChineseName(string a)
		{
			char[] b;
			int d;
			if (string.IsNullOrEmpty(a))
			{
				return false;
			}
			b = ((IEnumerable<char>)a).ToArray();
			d = 0;
			for (int e = 0; e < b.Length; ++e)
			{
				char g = b[e];
				// Code 183 (middle dot) is allowed once, because d counts it. A second dot falls
				// through to the range check and fails.
				if (g == 183 && d == 0)
				{
					++d;
					continue;
				}
				int i = g;
				// Only chars from 19968 to 40869 count as Chinese characters here.
				if (i < 19968 || i > 40869)
				{
					return false;
				}
			}
			return true;
		}
	}
}
