/*
 * Hands the enum type and this project's resource manager to ResourceEnumConverter.
 */
using System;
using VALRENO;



namespace LicenseManager
{
	public class LocalizedEnumConverter : ResourceEnumConverter
	{
		public LocalizedEnumConverter(Type type)
            : base(type, Properties.Resources.ResourceManager)
		{
		}
	}
}
