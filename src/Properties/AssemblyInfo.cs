using System.Reflection;
using System.Runtime.InteropServices;

[assembly: AssemblyTitle("Solrator")]
[assembly: AssemblyDescription("Solves models written in a small spreadsheet-like language: rows, columns and options.")]
[assembly: AssemblyConfiguration("")]
[assembly: AssemblyCompany("Solrator")]
[assembly: AssemblyProduct("Solrator")]
[assembly: AssemblyCopyright("")]
[assembly: AssemblyTrademark("")]
[assembly: AssemblyCulture("")]
[assembly: ComVisible(false)]
[assembly: AssemblyVersion("1.0.0.0")]
[assembly: AssemblyFileVersion("1.0.0.0")]
