/*
 * Tests the engine model's public types in-process: parsing a language type from a string,
 * main-form lookup, resolving paths against the project file, localized-form bookkeeping, the
 * localizable flag read from form resources, and the helper and module functions. Set builds an
 * in-memory ResourceSet from a dictionary, so constructors and helpers can read resources without
 * files. DotNet1_1_Builder.PROJECT_FILE and ProjectProperties.Instance are static, so the tests
 * assign them directly, and PROJECT_FILE is reset afterwards.
 */
using System;
using System.Collections;
using System.Data;
using System.Drawing;
using System.IO;
using System.Resources;
using LocalTransformer;
using Xunit;

/// <summary>
/// The engine model's public calls, as the larger program makes them.
/// </summary>
public class EngineTests
{
	[Fact]
	public void Assembly_LanguageTypeRoundTrip_MainForm_AndPathsFromTheProjectFile()
	{
		clsAssembly cA=new clsAssembly();
		// Each enum value must come back unchanged after a round trip through its own name.
		foreach (AssemblyProgrammingLanguageType type in Enum.GetValues(typeof(AssemblyProgrammingLanguageType)))
		{
			cA.SetAssemblyProgrammingLanguageTypeFromString(type.ToString());
			Assert.Equal(type.ToString(),cA.AssemblyProgrammingLanguageTypeString);
		}
		// "Cobol" is not one of the names above, and the test expects it to give DB.
		cA.SetAssemblyProgrammingLanguageTypeFromString("Cobol");
		Assert.Equal(AssemblyProgrammingLanguageType.DB,cA.AssemblyProgrammingLanguage);

		clsMainForm cM=new clsMainForm();
		cM.ResourceName="App.Form1.resources";
		cA.MainForms.Add(cM);
		// Lookup is by exact resource name and returns the stored instance, or null when nothing
		// matches.
		Assert.Same(cM,cA.GetMainForm("App.Form1.resources"));
		Assert.Null(cA.GetMainForm("App.Form2.resources"));

		string dir=Input.NewDir();
		cA.Filepath="sub/App.dll";
		// The paths resolve against the project file's directory, so it is placed in the temp dir.
		// For example, dir/project.xml with sub/App.dll gives dir/sub/App.dll, and MainDirectory
		// is dir/sub with a trailing backslash.
		DotNet1_1_Builder.PROJECT_FILE=Path.Combine(dir,"project.xml");
		try
		{
			Assert.Equal(Path.Combine(dir,"sub","App.dll"),cA.FullFilepath);
			Assert.Equal(Path.Combine(dir,"sub")+"\\",cA.MainDirectory);
			// A data-source style value with " : " is expected back as MainDirectory unchanged.
			cA.Filepath="DSN : Provider";
			Assert.Equal("DSN : Provider",cA.MainDirectory);
		}
		finally
		{
			// Reset in finally because the field is static and read by later code.
			DotNet1_1_Builder.PROJECT_FILE="";
		}
		// With PROJECT_FILE empty, FullFilepath is expected to be the relative path as given.
		cA.Filepath="sub/App.dll";
		Assert.Equal("sub/App.dll",cA.FullFilepath);
	}

	[Fact]
	public void MainForm_LocalizedFormsAndIsLocalizable()
	{
		clsMainForm cM=new clsMainForm();
		cM.AssemblyFilepath="App.dll";
		cM.ResourceName="App.Form1.resources";
		DataTable table=new DataTable();
		// Each localized form is expected to copy the main form's AssemblyFilepath and
		// ResourceName. The overload that takes a DataTable stores it as dtVisualProperties, and
		// the other leaves that field null.
		cM.AddLocalizedForm("German","de","Form1.de.resx");
		cM.AddLocalizedForm("French","fr","Form1.fr.resx",table);
		Assert.Equal("App.dll",cM.GetLocalizedForm("de").AssemblyFilepath);
		Assert.Equal("App.Form1.resources",cM.GetLocalizedForm("fr").ResourceName);
		Assert.Same(table,cM.GetLocalizedForm("fr").dtVisualProperties);
		Assert.Null(cM.GetLocalizedForm("de").dtVisualProperties);
		Assert.Null(cM.GetLocalizedForm("es"));

		// A form made with the parameterless constructor is expected to report localizable.
		Assert.True(cM.IsLocalizable);
		// These constructors read $this.Localizable from the resource set; a set without that key
		// gives false.
		Assert.False(new clsMainForm("Form1","App",Set(new Hashtable{{"$this.Localizable",false}}),false).IsLocalizable);
		Assert.True(new clsMainForm("Form1","App",Set(new Hashtable{{"$this.Localizable",true}}),false).IsLocalizable);
		Assert.False(new clsMainForm("Form1","App",Set(new Hashtable{{"$this.Text","Main"}}),false).IsLocalizable);
		clsMainForm stored=new clsMainForm("Form1","App",Set(new Hashtable{{"$this.Localizable",false}}),false);
		// The setter overrides the value read from the resources.
		stored.IsLocalizable=true;
		Assert.True(stored.IsLocalizable);
	}

	[Fact]
	public void HelpFunctionsAndModule()
	{
		string dir=Input.NewDir();
		// An empty base directory returns the relative path unchanged; otherwise the two are
		// combined.
		Assert.Equal("key.snk",clsHelpFunctions.GetAbsolutePath("","key.snk"));
		Assert.Equal(Path.Combine(dir,"key.snk"),clsHelpFunctions.GetAbsolutePath(dir,"key.snk"));

		Assert.Equal(new[]{"A.resources","B.resources","C.resources"},clsHelpFunctions.SortResourceNames(new[]{"C.resources","A.resources","B.resources"}));
		Assert.Empty(clsHelpFunctions.SortResourceNames(new string[0]));

		// True only when every value is a string; a single Point makes it false.
		Assert.True(clsHelpFunctions.IsStringResource(Set(new Hashtable{{"a","x"},{"b","y"}})));
		Assert.False(clsHelpFunctions.IsStringResource(Set(new Hashtable{{"a","x"},{"b",new Point(1,2)}})));

		// ShouldCheckItem reads excluded property suffixes from the ProjectProperties XML, so that
		// XML is loaded first. A string value is checked, a key ending in ".Name" is skipped, and
		// a non-string value is skipped.
		ProjectProperties.Instance.xmlhelper.LoadXml("<ProjectProperties><DotNetExcludedProperty>.Name</DotNetExcludedProperty></ProjectProperties>");
		Assert.True(clsModule.ShouldCheckItem("OK","button1.Text"));
		Assert.False(clsModule.ShouldCheckItem("button1","button1.Name"));
		Assert.False(clsModule.ShouldCheckItem(new Point(1,2),"button1.Location"));

		// ShowError writes to the console. Output is captured here and restored in finally so that
		// later tests still print.
		TextWriter console=Console.Out;
		StringWriter sw=new StringWriter();
		Console.SetOut(sw);
		try { clsModule.ShowError("Error",new InvalidOperationException("broken")); }
		finally { Console.SetOut(console); }
		Assert.Contains("InvalidOperationException: broken",sw.ToString());
	}

	private static ResourceSet Set(IDictionary values)
	{
		MemoryStream ms=new MemoryStream();
		ResourceWriter rw=new ResourceWriter(ms);
		foreach (DictionaryEntry de in values) rw.AddResource((string)de.Key,de.Value);
		rw.Generate();
		// Rewind the stream so that ResourceSet reads from the start of what Generate wrote.
		ms.Position=0;
		return new ResourceSet(ms);
	}
}
