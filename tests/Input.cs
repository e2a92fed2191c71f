/*
 * Creates on-disk input for end-to-end runs and runs external tools. NewDir makes a fresh temp
 * dir. MakeAssembly writes a .resources file and compiles App.dll with mcs so that it embeds the
 * file. WriteProject writes project.xml describing the same assembly, main form, localized forms,
 * DT translation tables and excluded property. Build runs the program under mono in that dir.
 * Satellite then loads the produced iso/App.resources.dll and reads its culture resource. Calls
 * are made in that order.
 */
using System;
using System.Collections;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Resources;
using System.Security;
using System.Text;

/// <summary>
/// Makes what a user has: App.dll with one embedded resource (and the [Serializable] type App.Margin),
/// a project file beside it; runs the built DotNet1_1_Builder.exe on them and reads the satellite.
/// </summary>
static class Input
{
	/// <summary>
	/// The program under test is the assembly that defines clsAssembly; its file location is what
	/// mono runs.
	/// </summary>
	public static readonly string Exe=typeof(LocalTransformer.clsAssembly).Assembly.Location;

	public static string NewDir()
	{
		// A GUID in "N" form (32 hex digits) gives each test its own directory, so runs cannot see
		// each other's files.
		string dir=Path.Combine(Path.GetTempPath(),"dotnet1_1_builder_"+Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(dir);
		return dir;
	}

	/// <summary>mcsArguments: more references, sources or resources for App.dll.</summary>
	public static void MakeAssembly(string dir,string name,IDictionary resources,string mcsArguments="")
	{
		// mcs embeds the file under its file name, so the manifest resource is
		// App.<name>.resources.
		using (ResourceWriter rw=new ResourceWriter(Path.Combine(dir,"App."+name+".resources")))
			foreach (DictionaryEntry de in resources) rw.AddResource((string)de.Key,de.Value);
		// Margin is compiled into every App.dll so that a serialized App.Margin visual property
		// can resolve its type.
		File.WriteAllText(Path.Combine(dir,"Margin.cs"),"namespace App { [System.Serializable] public class Margin { public int Left; public int Top; } }");
		Run("mcs","-target:library -out:App.dll -resource:App."+name+".resources Margin.cs "+mcsArguments,dir);
	}

	public static string Localized(string name,string iso,string visualProperties="")
	{
		// Language and LanguageISO both get the ISO code, and the resource name matches the one
		// MakeAssembly embeds.
		return "<LocalizedForm AssemblyFilepath=\"App.dll\" FilePath=\"\" Language=\""+iso+"\" LanguageISO=\""+iso+"\" ResourceName=\"App."+name+".resources\"><VisualProperties>"+visualProperties+"</VisualProperties></LocalizedForm>";
	}

	/// <summary>Each table is rows of key, value, not_translate and becomes one DT.</summary>
	public static void WriteProject(string dir,string name,string keyFile,string localizedForms,string excluded,params string[][] tables)
	{
		StringBuilder sb=new StringBuilder("<Project>");
		foreach (string[] t in tables)
		{
			StringBuilder ds=new StringBuilder("<NewDataSet>");
			// Rows are flat triples of key, value and not_translate, so the array length must be a
			// multiple of 3.
			for (int i=0;i<t.Length;i+=3)
				ds.Append("<Table><key>"+t[i]+"</key><assembly>App.dll</assembly><resource>App."+name+".resources</resource><value>"+t[i+1]+"</value><not_translate>"+t[i+2]+"</not_translate></Table>");
			// The DataSet XML is escaped and stored as the DT element's text. The DT index passed
			// to Build picks tables in this order, starting at 0.
			sb.Append("<DT>"+SecurityElement.Escape(ds+"</NewDataSet>")+"</DT>");
		}
		sb.Append("<Assembly Filepath=\"App.dll\" AssemblyName=\"App\" AssemblyProgrammingLanguage=\"DotNet1_1\" Filename=\"App.dll\" AssemblyDotNetStrongNameKeyFilepath=\""+keyFile+"\">");
		sb.Append("<MainForm AssemblyFilename=\"App.dll\" AssemblyFilepath=\"App.dll\" IsLocalizable=\"True\" Name=\""+name+"\" Namespace=\"App\" ResourceName=\"App."+name+".resources\">"+localizedForms+"</MainForm></Assembly>");
		sb.Append("<ProjectPropertiesNode><ProjectProperties><DotNetExcludedProperty>"+excluded+"</DotNetExcludedProperty></ProjectProperties></ProjectPropertiesNode></Project>");
		File.WriteAllText(Path.Combine(dir,"project.xml"),sb.ToString());
	}

	/// <summary>The start command: MONO_IOMAP=all mono DotNet1_1_Builder.exe args</summary>
	public static string Build(string dir,string args)
	{
		return Run("mono","\""+Exe+"\" "+args,dir);
	}

	public static string Build(string dir,string iso,int dt)
	{
		// Argument order: language ISO, assembly file, DT index, path to al, absolute project file
		// path.
		return Build(dir,iso+" App.dll "+dt+" /usr/bin/al \""+Path.Combine(dir,"project.xml")+"\"");
	}

	public static string Run(string file,string args,string dir)
	{
		ProcessStartInfo si=new ProcessStartInfo(file,args);
		si.UseShellExecute=false;
		si.RedirectStandardOutput=true;
		si.RedirectStandardError=true;
		si.WorkingDirectory=dir;
		// MONO_IOMAP=all lets mono map Windows-style paths such as keys\app.snk onto the file
		// system.
		si.EnvironmentVariables["MONO_IOMAP"]="all";
		using (Process p=Process.Start(si))
		{
			// Stdout and stderr are returned as one string, and the exit code is not read; tests
			// judge a run by this text and the files it leaves.
			string output=p.StandardOutput.ReadToEnd()+p.StandardError.ReadToEnd();
			p.WaitForExit();
			return output;
		}
	}

	public static string SatellitePath(string dir,string iso)
	{
		return Path.Combine(dir,iso,"App.resources.dll");
	}

	public static Hashtable Satellite(string dir,string iso,string name)
	{
		Assembly satellite=Assembly.LoadFile(SatellitePath(dir,iso));
		Hashtable values=new Hashtable();
		// The satellite's resource is named App.<name>.<iso>.resources, for example
		// App.Strings.de.resources.
		using (ResourceReader rr=new ResourceReader(satellite.GetManifestResourceStream("App."+name+"."+iso+".resources")))
			foreach (DictionaryEntry de in rr) values[de.Key]=de.Value;
		return values;
	}
}
