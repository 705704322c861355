using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace GALVAZA.Mobile.Extensions
{
	public static class TypeExtensions
	{
		/// <summary>
		/// For each type, keyed by its full name, its public instance properties keyed by name.
		/// </summary>
		public static IDictionary<string, Dictionary<string, PropertyInfo>> GetDynamicPropertyAccess(this Type[] types)
		{
			return types.ToDictionary(t => t.ToString(), t => t.GetProperties(BindingFlags.Public | BindingFlags.Instance).ToDictionary(p => p.Name));
		}
	}
}
