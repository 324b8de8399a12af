/*
 * Collects an assembly's name, version and standard descriptive attributes into read-only fields.
 * The static Fx instance describes the assembly that contains About. An attribute that is absent
 * gives an empty string instead of null.
 */
using System;
using System.Reflection;

namespace JsonFx
{
	public sealed class About
	{
		public static readonly About Fx = new About (typeof(About).Assembly);

		public readonly Version Version;
		public readonly string FullName;
		public readonly string Name;
		public readonly string Configuration;
		public readonly string Copyright;
		public readonly string Title;
		public readonly string Description;
		public readonly string Company;

		public About (Assembly assembly)
		{
			AssemblyName assemblyName = assembly.GetName ();

			FullName = assembly.FullName;
			Version = assemblyName.Version;
			Name = assemblyName.Name;

			// GetCustomAttribute returns null when the attribute is absent, and the fallback then
			// substitutes String.Empty.
			AssemblyCopyrightAttribute copyright = Attribute.GetCustomAttribute (assembly, typeof(AssemblyCopyrightAttribute)) as AssemblyCopyrightAttribute;
			Copyright = (copyright != null) ? copyright.Copyright : String.Empty;

			AssemblyDescriptionAttribute description = Attribute.GetCustomAttribute (assembly, typeof(AssemblyDescriptionAttribute)) as AssemblyDescriptionAttribute;
			Description = (description != null) ? description.Description : String.Empty;

			AssemblyTitleAttribute title = Attribute.GetCustomAttribute (assembly, typeof(AssemblyTitleAttribute)) as AssemblyTitleAttribute;
			Title = (title != null) ? title.Title : String.Empty;

			AssemblyCompanyAttribute company = Attribute.GetCustomAttribute (assembly, typeof(AssemblyCompanyAttribute)) as AssemblyCompanyAttribute;
			Company = (company != null) ? company.Company : String.Empty;

			AssemblyConfigurationAttribute configuration = Attribute.GetCustomAttribute (assembly, typeof(AssemblyConfigurationAttribute)) as AssemblyConfigurationAttribute;
			Configuration = (configuration != null) ? configuration.Configuration : String.Empty;
		}
	}
}
