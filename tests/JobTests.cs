/*
 * Runs the built program end to end under mono, as a user would. Each test makes App.dll and
 * project.xml in a fresh directory through Input, builds one language with one DT index, and opens
 * the satellite assembly to check its values. Together they cover string resources, form resources
 * with excluded properties, two forms sharing a name, visual-property replacement including
 * serialized types, strong-name signing, and bad command lines.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Resources;
using System.Security;
using System.Security.Cryptography;
using System.Xml.Serialization;
using Xunit;

/// <summary>
/// The program's jobs, each run as a user does: the built program under mono on input made here.
/// </summary>
public class JobTests
{
	[Fact]
	public void StringResource_TranslatesKeepsAndLeavesOut_FromNeutralResourcesEachTime()
	{
		string dir=Input.NewDir();
		Input.MakeAssembly(dir,"Strings",new Hashtable{{"Greeting","Hello"},{"Keep","Keep me"},{"Extra","Only here"}});
		// Table 0 holds the Spanish rows and table 1 the German rows. In German, Keep is flagged
		// not_translate.
		Input.WriteProject(dir,"Strings","",Input.Localized("Strings","es")+Input.Localized("Strings","de"),"",
			new[]{"Greeting","Hola","False","Keep","Mantener","False"},
			new[]{"Greeting","Hallo","False","Keep","Behalten","True"});

		// Spanish is built first, so the German build below must start again from the neutral
		// resources rather than from any earlier output.
		Input.Build(dir,"es",0);
		Assert.Equal("Mantener",Input.Satellite(dir,"es","Strings")["Keep"]);
		Input.Build(dir,"de",1);

		Hashtable de=Input.Satellite(dir,"de","Strings");
		Assert.Equal("Hallo",de["Greeting"]);
		// A not_translate row keeps the neutral value, and a key with no row ("Extra") is left out
		// of the satellite.
		Assert.Equal("Keep me",de["Keep"]);
		Assert.False(de.ContainsKey("Extra"));
		// The satellite carries the culture named by the ISO argument.
		Assert.Equal("de",AssemblyName.GetAssemblyName(Input.SatellitePath(dir,"de")).CultureInfo.Name);
	}

	[Fact]
	public void FormResource_TranslatesStringsKeepsExcludedAndCopiesTheRest()
	{
		string dir=Input.NewDir();
		// A second form with the same short name under App.Setup holds only a Point (1,2), so its
		// output can be told apart from Form1's (10,20).
		using (ResourceWriter rw=new ResourceWriter(Path.Combine(dir,"App.Setup.Form1.resources"))) rw.AddResource("button1.Location",new Point(1,2));
		Input.MakeAssembly(dir,"Form1",new Hashtable{{"$this.Text","Main"},{"button1.Text","OK"},{"label1.Text","Label"},
			{"textBox1.Name","textBox1"},{"button2.Text","New"},{"button1.Location",new Point(10,20)}},"-resource:App.Setup.Form1.resources");
		// ".Name" is excluded. button1.Text has an empty translation, and label1.Text is flagged
		// not_translate.
		Input.WriteProject(dir,"Form1","",Input.Localized("Form1","de"),".Name",
			new[]{"$this.Text","Haupt","False","button1.Text","","False","label1.Text","Etikett","True","textBox1.Name","tb","False"});
		// A second form of the same name in another namespace.
		string project=Path.Combine(dir,"project.xml");
		// The second MainForm is inserted into the existing Assembly element just before it
		// closes.
		File.WriteAllText(project,File.ReadAllText(project).Replace("</Assembly>",
			"<MainForm AssemblyFilename=\"App.dll\" AssemblyFilepath=\"App.dll\" IsLocalizable=\"True\" Name=\"Form1\" Namespace=\"App.Setup\" ResourceName=\"App.Setup.Form1.resources\">"+
			Input.Localized("Setup.Form1","de")+"</MainForm></Assembly>"));

		Input.Build(dir,"de",0);

		Hashtable de=Input.Satellite(dir,"de","Form1");
		Assert.Equal("Haupt",de["$this.Text"]);
		// An empty translation keeps the neutral "OK".
		Assert.Equal("OK",de["button1.Text"]);
		Assert.Equal("Label",de["label1.Text"]);
		// The table's "tb" is ignored because ".Name" properties are excluded.
		Assert.Equal("textBox1",de["textBox1.Name"]);
		Assert.Equal(new Point(10,20),de["button1.Location"]);
		// Each form's satellite resource gets its own values, not those of the other form with the
		// same name.
		Assert.Equal(new Point(1,2),Input.Satellite(dir,"de","Setup.Form1")["button1.Location"]);
	}

	[Fact]
	public void VisualProperties_ReplaceOrAddFontBitmapAndSerializedTypes()
	{
		string dir=Input.NewDir();
		// App.dll references Lib.dll beside it and Gone.dll, which is not there.
		File.WriteAllText(Path.Combine(dir,"Lib.cs"),"namespace Lib { [System.Serializable] public class Border { public int Width; } }");
		File.WriteAllText(Path.Combine(dir,"Gone.cs"),"namespace Gone { public class Missing { } }");
		// Uses makes App.dll reference both Lib and Gone. Gone.dll is deleted after compiling, so
		// the run must go on with a reference that cannot be loaded.
		File.WriteAllText(Path.Combine(dir,"Uses.cs"),"namespace App { public class Uses { public Gone.Missing Missing; public Lib.Border Border; } }");
		Input.Run("mcs","-target:library Lib.cs",dir);
		Input.Run("mcs","-target:library Gone.cs",dir);
		Input.MakeAssembly(dir,"Form1",new Hashtable{{"$this.Text","Main"},{"$this.Font",new Font(FontFamily.GenericSansSerif,8f)}},"-r:Gone.dll -r:Lib.dll Uses.cs");
		File.Delete(Path.Combine(dir,"Gone.dll"));
		MemoryStream png=new MemoryStream();
		new Bitmap(2,3).Save(png,ImageFormat.Png);
		string props=
			"<VisualProperty PropertyType=\"System.Drawing.Font, System.Drawing\" PropertyKey=\"$this.Font\" FontFamily=\"DejaVu Sans\" emSize=\"12,5\" Bold=\"True\" Italic=\"False\" Strikeout=\"False\" Underline=\"False\"/>"+
			"<VisualProperty PropertyType=\"System.Drawing.Bitmap, System.Drawing\" PropertyKey=\"$this.BackgroundImage\" ImageContent=\""+Xml(png.ToArray())+"\"/>"+
			"<VisualProperty PropertyType=\"System.Drawing.Size, System.Drawing, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a\" PropertyKey=\"button1.Size\">"+Xml(new Size(5,6))+"</VisualProperty>"+
			"<VisualProperty PropertyType=\"App.Margin, App\" PropertyKey=\"button1.Margin\">"+SecurityElement.Escape("<Margin><Left>3</Left><Top>4</Top></Margin>")+"</VisualProperty>"+
			"<VisualProperty PropertyType=\"Lib.Border, Lib, Version=0.0.0.0, Culture=neutral, PublicKeyToken=null\" PropertyKey=\"button1.Border\">"+SecurityElement.Escape("<Border><Width>7</Width></Border>")+"</VisualProperty>";
		Input.WriteProject(dir,"Form1","",Input.Localized("Form1","de",props),"",new[]{"$this.Text","Haupt","False"});

		Input.Build(dir,"de",0);

		// Deserializing App.Margin and Lib.Border from the satellite needs their assemblies, which
		// are loaded from the test directory when present.
		ResolveEventHandler app=(s,e)=>
		{
			string file=Path.Combine(dir,e.Name.Split(',')[0]+".dll");
			return File.Exists(file)?Assembly.LoadFrom(file):null;
		};
		AppDomain.CurrentDomain.AssemblyResolve+=app;
		try
		{
			Hashtable de=Input.Satellite(dir,"de","Form1");
			Font font=(Font)de["$this.Font"];
			Assert.Equal(12.5f,font.Size);
			Assert.True(font.Bold);
			Assert.Equal(3,((Bitmap)de["$this.BackgroundImage"]).Height);
			Assert.Equal(new Size(5,6),de["button1.Size"]);
			object margin=de["button1.Margin"];
			Assert.Equal("App.Margin",margin.GetType().FullName);
			Assert.Equal(4,margin.GetType().GetField("Top").GetValue(margin));
			object border=de["button1.Border"];
			Assert.Equal(7,border.GetType().GetField("Width").GetValue(border));
		}
		finally
		{
			AppDomain.CurrentDomain.AssemblyResolve-=app;
		}
	}

	[Fact]
	public void StrongName_SignsWithTheKey_AndAMissingKeyMakesNoSatellite()
	{
		string dir=Input.NewDir();
		Input.MakeAssembly(dir,"Strings",new Hashtable{{"Greeting","Hello"}});
		Directory.CreateDirectory(Path.Combine(dir,"keys"));
		// sn -k writes a new key pair. The project names it with a backslash, which MONO_IOMAP
		// maps.
		Input.Run("sn","-k keys/app.snk",dir);
		Input.WriteProject(dir,"Strings","keys\\app.snk",Input.Localized("Strings","de"),"",new[]{"Greeting","Hallo","False"});

		Input.Build(dir,"de",0);

		byte[] publicKey=new StrongNameKeyPair(File.ReadAllBytes(Path.Combine(dir,"keys","app.snk"))).PublicKey;
		// A public key token is the last 8 bytes of the key's SHA-1 hash in reverse order, so the
		// hash is reversed and its first 8 bytes taken.
		byte[] token=SHA1.Create().ComputeHash(publicKey).Reverse().Take(8).ToArray();
		Assert.Equal(token,AssemblyName.GetAssemblyName(Input.SatellitePath(dir,"de")).GetPublicKeyToken());

		// The first satellite is removed so that the absence check below only reflects the second
		// run.
		Directory.Delete(Path.Combine(dir,"de"),true);
		Input.WriteProject(dir,"Strings","keys\\missing.snk",Input.Localized("Strings","de"),"",new[]{"Greeting","Hallo","False"});
		Assert.Contains("Error Assembly Key File for Strong Name Signing could not be found !",Input.Build(dir,"de",0));
		Assert.False(File.Exists(Input.SatellitePath(dir,"de")));
	}

	[Theory]
	[InlineData("de Other.dll 0 /usr/bin/al project.xml","NullReferenceException")]
	[InlineData("de App.dll 0","IndexOutOfRangeException")]
	[InlineData("de App.dll 0 /usr/bin/al missing.xml","FileNotFoundException")]
	public void BadInput_PrintsTheExceptionAndMakesNothing(string args,string exception)
	{
		string dir=Input.NewDir();
		Input.MakeAssembly(dir,"Strings",new Hashtable{{"Greeting","Hello"}});
		Input.WriteProject(dir,"Strings","",Input.Localized("Strings","de"),"",new[]{"Greeting","Hallo","False"});

		// The placeholder file names become absolute paths. Other.dll is not in the project, the
		// second line has too few arguments, and missing.xml does not exist.
		string output=Input.Build(dir,args.Replace("project.xml",Path.Combine(dir,"project.xml")).Replace("missing.xml",Path.Combine(dir,"missing.xml")));

		Assert.Contains(exception,output);
		// No language directory may be created when the run fails.
		Assert.False(Directory.Exists(Path.Combine(dir,"de")));
	}

	private static string Xml(object value)
	{
		StringWriter sw=new StringWriter();
		new XmlSerializer(value.GetType()).Serialize(sw,value);
		// The serialized XML is escaped so that it can sit in an attribute value or as element
		// text in project.xml.
		return SecurityElement.Escape(sw.ToString());
	}
}
