/*
 * Constants describing this assembly's build: its name, title, configuration, version strings,
 * source commit and whether it is a public or prerelease build, all filled in at build time.
 */
#pragma warning disable
using System;
using System.Reflection;

/// <summary>
/// Excluded from code coverage since it holds only constants.
/// </summary>
[System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
[global::System.CodeDom.Compiler.GeneratedCodeAttribute("Nerdbank.GitVersioning.Tasks", "3.6.133.12845")]
internal static class ThisAssembly
{
	internal const string AssemblyConfiguration = "Release";
	internal const string AssemblyFileVersion = "1.0.5.19225";
	internal const string AssemblyInformationalVersion = "1.0.5+4b19404d1b";
	internal const string AssemblyName = "Resto.Front.Api.CarsInfoPlugin";
	internal const string AssemblyTitle = "Resto.Front.Api.CarsInfoPlugin";
	internal const string AssemblyVersion = "1.0.5.19225";

	/// <summary>The Git commit ID for this build.</summary>
	internal const string GitCommitId = "4b19404d1b6f1547a7a10cb4c86a787ab0af90be";

	/// <summary>
	/// Both flags are compile-time constants, so any code branching on them is settled when it is
	/// compiled.
	/// </summary>
	internal const bool IsPrerelease = false;
	internal const bool IsPublicRelease = true;
	internal const string RootNamespace = "Resto.Front.Api.CarsInfoPlugin_dezyigal_wpftmp";

	/// <summary>The Git commit date for this build.</summary>
	internal static readonly global::System.DateTime GitCommitDate = new global::System.DateTime(638513581360000000, global::System.DateTimeKind.Utc);
}
