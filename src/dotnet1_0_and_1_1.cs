using System;
using System.IO;
using System.Diagnostics;
using System.Resources;
using System.Reflection;
using System.Collections;
using System.Globalization;
using System.Xml;
using System.Xml.Serialization;
using System.Drawing;
using System.Data;

namespace LocalTransformer
{
	#region source/LocalTransformerEngine/clsAssembly.cs
	/// <summary>
	/// Summary description for clsAssembly.
	/// </summary>
	public class clsAssembly
	{
		public AssemblyProgrammingLanguageType AssemblyProgrammingLanguage;
		public string Filename="";
		public string Filepath="";
		public string AssemblyName="";
		public ArrayList MainForms=new ArrayList();
		public string DotNetKeyFilepath="";
		public ArrayList VisualAssemblies=new ArrayList();
		public string VisualDeployDirectory="";
		/// <summary>
		/// This tells if the assembly has been deleted
		/// </summary>
		public bool Deleted=false;
		
		public clsAssembly()
		{
		}

		#region This method prevents that the absolute path returned is partially empty
		/// <summary>
		/// This property returns the absolute path to any MainForm file of this assembly file
		/// </summary>
		public string MainDirectory
		{
			get
			{
                // Paths starting with "DSN :" are returned as-is rather than treated as file
                // system paths.
                if (Filepath.StartsWith("DSN :")) return Filepath;

                // The result always ends in a backslash, so callers append file or folder names
                // directly.
                return System.IO.Path.GetDirectoryName(FullFilepath) + "\\";
			}
		}

		/// <summary>
		/// This member returns the full filepath. This operation is thread safe
		/// </summary>
		public string FullFilepath
		{
			get
			{
				// Without a project file, Filepath is returned unchanged. A relative path then
				// resolves nowhere in particular.
				if (DotNet1_1_Builder.PROJECT_FILE=="") return Filepath;

				//Find full filepath
				string oldcurrentpath=System.Environment.CurrentDirectory;

				try
				{
					string projectdirectory=System.IO.Path.GetDirectoryName(DotNet1_1_Builder.PROJECT_FILE);
					// Changing the process-wide current directory affects every thread during this
					// call. The finally block restores it even when GetFullPath throws.
					System.Environment.CurrentDirectory=projectdirectory;

					return System.IO.Path.GetFullPath(Filepath);
				}
				finally
				{
					System.Environment.CurrentDirectory=oldcurrentpath;
				}
			}
		}
		#endregion

		/// <summary>
		/// This method returns a specific mainform object identified by a resource name
		/// </summary>
		/// <returns></returns>
		public clsMainForm GetMainForm(string resource_name)
		{
			for (int i=0;i<MainForms.Count;i++)
			{
				clsMainForm cM=(clsMainForm)MainForms[i];
				if (cM.ResourceName==resource_name) return cM;
			}
			return null;
		}

		public string AssemblyProgrammingLanguageTypeString
		{
			get
			{
				if (AssemblyProgrammingLanguage==AssemblyProgrammingLanguageType.DotNet1_0) return "DotNet1_0";
				if (AssemblyProgrammingLanguage==AssemblyProgrammingLanguageType.DotNet1_1) return "DotNet1_1";
				if (AssemblyProgrammingLanguage==AssemblyProgrammingLanguageType.DotNet2_0) return "DotNet2_0";
				if (AssemblyProgrammingLanguage==AssemblyProgrammingLanguageType.DotNet3_0) return "DotNet3_0";
				if (AssemblyProgrammingLanguage==AssemblyProgrammingLanguageType.DotNet3_5) return "DotNet3_5";
				if (AssemblyProgrammingLanguage==AssemblyProgrammingLanguageType.Java) return "Java";
				if (AssemblyProgrammingLanguage==AssemblyProgrammingLanguageType.HTML) return "HTML";
				if (AssemblyProgrammingLanguage==AssemblyProgrammingLanguageType.XML) return "XML";
				if (AssemblyProgrammingLanguage==AssemblyProgrammingLanguageType.Text) return "Text";
				if (AssemblyProgrammingLanguage==AssemblyProgrammingLanguageType.DB) return "DB";
				return "";
			}
		}

		/// <summary>
		/// An unrecognised string leaves the field at its current value, which is the enum default
		/// for a new instance.
		/// </summary>
		public void SetAssemblyProgrammingLanguageTypeFromString(string aslang)
		{
			if (aslang=="DotNet1_0") AssemblyProgrammingLanguage=AssemblyProgrammingLanguageType.DotNet1_0;
			if (aslang=="DotNet1_1") AssemblyProgrammingLanguage=AssemblyProgrammingLanguageType.DotNet1_1;
			if (aslang=="DotNet2_0") AssemblyProgrammingLanguage=AssemblyProgrammingLanguageType.DotNet2_0;
			if (aslang=="DotNet3_0") AssemblyProgrammingLanguage=AssemblyProgrammingLanguageType.DotNet3_0;
			if (aslang=="DotNet3_5") AssemblyProgrammingLanguage=AssemblyProgrammingLanguageType.DotNet3_5;
			if (aslang=="Java") AssemblyProgrammingLanguage=AssemblyProgrammingLanguageType.Java;
			if (aslang=="HTML") AssemblyProgrammingLanguage=AssemblyProgrammingLanguageType.HTML;
			if (aslang=="XML") AssemblyProgrammingLanguage=AssemblyProgrammingLanguageType.XML;
			if (aslang=="Text") AssemblyProgrammingLanguage=AssemblyProgrammingLanguageType.Text;
			if (aslang=="DB") AssemblyProgrammingLanguage=AssemblyProgrammingLanguageType.DB;
		}
	}
	#endregion

	#region source/LocalTransformerEngine/clsHelpFunctions.cs

	public class clsHelpFunctions
	{
		#region This operation returns an absolute path
		/// <summary>
		/// This method retuns the absolute filepath. The operation is thread safe.
		/// </summary>
		/// <param name="filepath"></param>
		/// <returns></returns>
		public static string GetAbsolutePath(string directorypath,string filepath)
		{
            if (directorypath == "")
                return filepath;

            string oldcurrentpath = System.Environment.CurrentDirectory;

            try
            {
                // An empty directorypath returns filepath unchanged, because setting the current
                // directory to "" would throw.
                System.Environment.CurrentDirectory = directorypath;

                return Path.GetFullPath(filepath);
            }
            finally
            {
                System.Environment.CurrentDirectory = oldcurrentpath;
            }
		}
		#endregion

		#region This operation sorts a string array alphabetically
		public static string[] SortResourceNames(string[] resourcenames)
		{
			System.Collections.ArrayList ar=new System.Collections.ArrayList();
			// GetUpperBound(0) is Length-1, so an empty array gives no iterations. The input array
			// is sorted in place and also returned.
			for (int i=0;i<=resourcenames.GetUpperBound(0);i++) ar.Add(resourcenames[i]);
			ar.Sort();
			for (int i=0;i<=resourcenames.GetUpperBound(0);i++) resourcenames[i]=ar[i].ToString();
			return resourcenames;
		}
		#endregion

		#region This method analyzes a resourceset
		/// <summary>
		/// This method returns if the resourceset only contains string. It returns true if only strings are found and false if visual items are found.
		/// </summary>
		/// <param name="rs"></param>
		/// <returns></returns>
		public static bool IsStringResource(System.Resources.ResourceSet rs)
		{
			// Only a resource set whose values are all strings counts as a string
			// resource. An empty set returns true.
			foreach (DictionaryEntry en in rs) {
				if (!(en.Value is string)) return false;
			}
			return true;
		}
		#endregion 
	}

	#endregion

	

	#region source/LocalTransformerEngine/clsLocalizedForm.cs
	/// <summary>
	/// Summary description for clsLocalizedForm.
	/// </summary>
	public class clsLocalizedForm
	{
		public string Language="";
		public string LanguageISO="";
		public ArrayList Items=new ArrayList();
		public System.Data.DataTable dtVisualProperties=null;
		public string FilePath="";
		public bool HasChanged=false;
		public bool Initialized=false;
		public XmlDocument VisualResxFile=null;
		public XmlDocument oldVisualResxFile=null;
		public VisualProperties ChangedVisualProperties=new VisualProperties();
		public VisualProperties VisualProperties=new VisualProperties();
		/// <summary>
		/// This property specifies the owner AssemblyFilepath 
		/// </summary>
		public string AssemblyFilepath="";
		/// <summary>
		/// This property specifies the associated resource name. It is the reference to standard main form and its associated localizable properties.
		/// </summary>
		public string ResourceName="";
		/// <summary>
		/// This property should only be used if this localized form specifies the standard form picture
		/// </summary>
		public Image Image=null; 

		public clsLocalizedForm(){}

		public clsLocalizedForm(string sLanguage, string sLanguageISO, string sFilePath)
		{
			Language=sLanguage ;
			LanguageISO=sLanguageISO;
			FilePath=sFilePath;
		}
	}
	#endregion

	#region source/LocalTransformerEngine/clsMainForm.cs
	/// <summary>
	/// Summary description for clsMainForm.
	/// </summary>
	public class clsMainForm
	{
		public string Namespace;
		public ArrayList LocalizedForms=new ArrayList();
		public Image Image=null;
		public string Name="";
		/// <summary>
		/// This property is returns if the form is a string resource. It returns true for yes and false for no.
		/// </summary>
		public bool IsStringResource=false;
		/// <summary>
		/// This property specifies the owner AssemblyFilename 
		/// </summary>
		public string AssemblyFilename="";
		/// <summary>
		/// This property holds the resourceset object of the original main resx file. It is used for derrived types like System.String
		/// </summary>
		public System.Resources.ResourceSet ResourceSet=null;
		/// <summary>
		/// This property holds a main form visual resource. It is a container for the standard main form english resource.
		/// </summary>
		public XmlDocument VisualResxFile=null;
		/// <summary>
		/// This property is a temporary helper ressource for the visual xml resource holder
		/// </summary>
		public XmlDocument oldVisualResxFile=null;
		/// <summary>
		/// This property specifies the associated resource name 
		/// </summary>
		public string ResourceName="";
		/// <summary>
		/// This property specifies the owner AssemblyFilepath 
		/// </summary>
		public string AssemblyFilepath="";


		public clsMainForm()
		{
		}
		
		public clsMainForm(string sname, string snamespace, System.Resources.ResourceSet rs, bool bIsStringResource)
		{
			Name=sname;
			Namespace=snamespace;
			IsStringResource=bIsStringResource;
			ResourceSet=rs;
		}

		public void AddLocalizedForm(string sLanguage, string sLanguageISO, string sFilePath)
		{
			clsLocalizedForm cL=new clsLocalizedForm(sLanguage, sLanguageISO, sFilePath);
			cL.AssemblyFilepath=AssemblyFilepath;
			cL.ResourceName=ResourceName;
			this.LocalizedForms.Add( cL);
		}

		/// <summary>
		/// The datatable is stored as the localized form's dtVisualProperties.
		/// </summary>
		public void AddLocalizedForm(string sLanguage, string sLanguageISO, string sFilePath,System.Data.DataTable datatable)
		{
			clsLocalizedForm cL=new clsLocalizedForm(sLanguage, sLanguageISO, sFilePath);
			cL.dtVisualProperties=datatable;
			cL.AssemblyFilepath=AssemblyFilepath;
			cL.ResourceName=ResourceName;
			this.LocalizedForms.Add( cL);
		}

		public clsLocalizedForm GetLocalizedForm(string sLanguageISO)
		{
			
			for (int i=0;i<LocalizedForms.Count;i++)
			{
				clsLocalizedForm cL=(clsLocalizedForm)LocalizedForms[i];
				if (cL.LanguageISO==sLanguageISO) return cL;
			}
			return null;
			
		}

		/// <summary>
		/// This member returns if this mainform is registered as localizable
		/// </summary>
		public bool IsLocalizable
		{
			get
			{
				// -1 means unknown. When a resource set exists, the value is read from
				// $this.Localizable on every call and is not cached, and a missing entry counts as
				// not localizable.
				if (_IsLocalizable==-1)
				{
					//Try to find
					if (this.ResourceSet==null) 
					{
						// With no resource set, the form is treated as localizable, and that
						// answer is cached.
						this._IsLocalizable=1;
						return true;
					}
					object o=this.ResourceSet.GetObject("$this.Localizable");
					if (o==null) return false;
					return (bool)o;
				}
				else
				{
					if (_IsLocalizable==0) return false;
					if (_IsLocalizable==1) return true;
				}
				return false;
			}
			set
			{
				if (value==true) _IsLocalizable=1; else _IsLocalizable=0;
			}
		}
		private int _IsLocalizable=-1; //-1 qualifies not found,0 resource is not localizable, 1 is localizable
	}

	#endregion 

	#region source/LocalTransformerEngine/clsModule.cs
    /// <summary>
    /// this class contains many help functions
    /// </summary>
    public class clsModule
    {
        public static void ShowError(string message, System.Exception ex)
        {
            //Logging the error
            System.Console.WriteLine(ex.ToString());
        }

        #region This method evaluates if the dictionary entries should be be checked
        /// <summary>
        /// This method does not evaluate System.Drawing.Images
        /// </summary>
        /// <param name="dvalue"></param>
        /// <param name="dkey"></param>
        /// <returns></returns>
        public static bool ShouldCheckItem(object dvalue, string dkey)
        {
            //we check for a predefined list of items that generates lots of problems. Following conditions should pass.
            if (dvalue is string)
            {
                // A string is skipped if its key ends with any excluded property name. Matching is
                // by suffix, so one entry covers that property on every control.
                for (int i = 0; i < ProjectProperties.Instance.DotNetExcludedProperties.Count; i++)
                    if (dkey.EndsWith(ProjectProperties.Instance.DotNetExcludedProperties[i].ToString())) return false;
                return true;
            }
            return false;
        }
        #endregion
    }
	#endregion

	#region source/LocalTransformerEngine/AssemblyProgrammingLanguageType.cs
	/// <summary>
	/// The programming language or kind of an assembly in the project.
	/// </summary>
	public enum AssemblyProgrammingLanguageType
	{
		DotNet1_0,
		DotNet1_1,
		DotNet2_0,
		DotNet3_0,
		DotNet3_5,
		Java,
		HTML,
		XML,
		Text,
		DB
	}
	#endregion

	#region source/LocalTransformerEngine/VisualProperties.cs
	/// <summary>
	/// The visual properties of one localized form: propNames[i] is the resource key of propValues[i].
	/// </summary>
	public class VisualProperties
	{
		public ArrayList propNames=new ArrayList();
		public ArrayList propValues=new ArrayList();

		public int Count
		{
			get { return propNames.Count; }
		}

		public bool IsVisualProperty(string key)
		{
			return propNames.IndexOf(key)!=-1;
		}

		public object GetPropertyValue(string key)
		{
			return propValues[propNames.IndexOf(key)];
		}
	}
	#endregion

	#region source/LocalTransformerEngine/ProjectProperties.cs
	/// <summary>
	/// The project properties, as loaded from the project file's ProjectPropertiesNode into xmlhelper.
	/// </summary>
	public class ProjectProperties
	{
		public static ProjectProperties Instance=new ProjectProperties();
		public XmlDocument xmlhelper=new XmlDocument();

		/// <summary>
		/// The text of each DotNetExcludedProperty element; empty while nothing is loaded.
		/// </summary>
		public ArrayList DotNetExcludedProperties
		{
			get
			{
				ArrayList ar=new ArrayList();
				foreach (XmlNode no in xmlhelper.SelectNodes("//DotNetExcludedProperty")) ar.Add(no.InnerText);
				return ar;
			}
		}
	}
	#endregion

	#region source/LocalTransformerEngine/LogHelper.cs
	/// <summary>
	/// Reports exceptions that nothing else catches.
	/// </summary>
	public class LogHelper
	{
		public static void AddLogUnhandledExceptionHandlers()
		{
			AppDomain.CurrentDomain.UnhandledException+=new UnhandledExceptionEventHandler(OnUnhandledException);
		}

		private static void OnUnhandledException(object sender, UnhandledExceptionEventArgs e)
		{
			clsModule.ShowError("Unhandled exception", (Exception)e.ExceptionObject);
		}
	}
	#endregion

	#region source/translator_dotnet1_1/DotNet1_1_Builder.cs
	/// <summary>
	/// This module is used For extracting and Building
	/// </summary>
	class DotNet1_1_Builder
	{
        #region Variables
        private static string SELECTED_LANGUAGE = "";
        private static string ASSEMBLY_FILEPATH = "";
        private static int DTINDEX = -1;
        public static System.Data.DataTable DT = null;
        private static clsAssembly TRANSLATED_ASSEMBLY = null;
        public static string AL_PATH = "";
        public static string PROJECT_FILE = "";
        #endregion

		[STAThread]
		static void Main(string[] args)
		{
            try
            {
                //start debug loghelper
                LogHelper.AddLogUnhandledExceptionHandlers();

                //receive parameter strings
                SELECTED_LANGUAGE = args[0];
                ASSEMBLY_FILEPATH = args[1];
                DTINDEX = int.Parse(args[2]);
                AL_PATH = args[3];
                PROJECT_FILE = args[4];

                //write to console
                System.Console.WriteLine(args[0]);
                System.Console.WriteLine(args[1]);
                System.Console.WriteLine(args[2]);
                System.Console.WriteLine(args[3]);
                System.Console.WriteLine(args[4]);

                //open the project (we need to reference the project, the project file just does not have all the things we need)
                OpenProject();

                //do the development work now
                ResourceGenerationDotNet1_1(TRANSLATED_ASSEMBLY, SELECTED_LANGUAGE);
            }
            catch (System.Exception ex)
            {
                System.Console.WriteLine(ex.ToString());
            }
		}

		private static string GetAttribute(XmlNode no,string attribute_name)
		{
			// This throws if the attribute is missing, because GetNamedItem returns null. Every
			// attribute read this way is required in the project file.
			return no.Attributes.GetNamedItem(attribute_name).Value;
		}

		#region This method reads the environment
		/// <summary>
		/// This method creates the global project object
		/// </summary>
		public static void OpenProject()
		{
			#region Read XML Project File

			XmlDocument xDoc=new XmlDocument();
			xDoc.Load(PROJECT_FILE);

			XmlNode nProject=xDoc.SelectSingleNode("//Project"); //Select the Project node
			XmlNodeList nlDT=xDoc.SelectNodes("//DT");
			// DTINDEX is an index into all <DT> nodes in the document, taken from the command
			// line. Only the first table of that dataset is used as the translation table.
			string dataset=nlDT[DTINDEX].InnerText;
			System.Data.DataSet ds=new DataSet();
			System.IO.StringReader reader=new StringReader(dataset);
			ds.ReadXml(reader);
			DT=ds.Tables[0];
			XmlNodeList nlAssemblies=xDoc.SelectNodes("//Assembly");
			/*****************Assemblies:start***********************/
			for (int assemblies=0;assemblies<nlAssemblies.Count;assemblies++)
			{
				// Only the assembly whose stored Filepath matches the argument exactly, as a plain
				// string comparison, is loaded. If none matches, TRANSLATED_ASSEMBLY stays null.
				if (GetAttribute(nlAssemblies[assemblies],"Filepath")!=ASSEMBLY_FILEPATH) continue;
                System.Console.WriteLine("Found assembly " + ASSEMBLY_FILEPATH);
				clsAssembly cA=new clsAssembly();
				cA.AssemblyName=GetAttribute(nlAssemblies[assemblies],"AssemblyName");
				cA.SetAssemblyProgrammingLanguageTypeFromString(GetAttribute(nlAssemblies[assemblies],"AssemblyProgrammingLanguage"));
				cA.Filename=GetAttribute(nlAssemblies[assemblies],"Filename");
				cA.Filepath=GetAttribute(nlAssemblies[assemblies],"Filepath");
				cA.DotNetKeyFilepath=GetAttribute(nlAssemblies[assemblies],"AssemblyDotNetStrongNameKeyFilepath");

				Assembly globalassem=null;
				try
				{
					
					//Easy : Just call the previously saved filepath. It is automatically converted into a full filepath in cA
					globalassem=Assembly.LoadFile(cA.FullFilepath);

					//Add referenced assemblies
					AssemblyName[] asns=globalassem.GetReferencedAssemblies();
					for (int asn_num=0;asn_num<=asns.GetUpperBound(0);asn_num++)
					{
						string name="";
						string fullname="";
						try
						{
							name=asns[asn_num].Name;
						}
						catch
						{
						}
						try
						{
							fullname=asns[asn_num].FullName;
						}
						catch
						{
						}

						Assembly visassem=null;
						try{
							// Each referenced assembly is tried as a local .exe, then as a local
							// .dll, then by full name through the load context. If all three fail,
							// null is still added to the list.
							visassem=Assembly.LoadFrom(Path.GetDirectoryName(cA.FullFilepath)+ "\\" +name+".exe");
						}
						catch {try
							  {
								  visassem=Assembly.LoadFrom(Path.GetDirectoryName(cA.FullFilepath)+ "\\" +name+".dll");
							  } catch {try
										{
											visassem=Assembly.Load(fullname);
										} catch{}}}

						// The list keeps one slot per reference, and a slot can be null.
						cA.VisualAssemblies.Add(visassem);
					}
				} 
				catch (Exception ex)
				{
                    clsModule.ShowError("Error could not add referenced assemblies", ex);
				}

				/*****************MainForm Resources:start***********************/
				XmlNodeList nlMainFormResources =nlAssemblies[assemblies].SelectNodes(".//MainForm");
				for (int mainforms=0;mainforms<nlMainFormResources.Count;mainforms++)
				{
					clsMainForm cM=new clsMainForm();
					cM.AssemblyFilename=GetAttribute(nlMainFormResources[mainforms],"AssemblyFilename");
					cM.AssemblyFilepath=GetAttribute(nlMainFormResources[mainforms],"AssemblyFilepath");
					// The stored flag is applied through the setter, so the IsLocalizable getter
					// returns it and does not read $this.Localizable from the resource set.
					cM.IsLocalizable=bool.Parse(GetAttribute(nlMainFormResources[mainforms],"IsLocalizable"));
					cM.Name=GetAttribute(nlMainFormResources[mainforms],"Name");
					cM.Namespace=GetAttribute(nlMainFormResources[mainforms],"Namespace");
					cM.ResourceName=GetAttribute(nlMainFormResources[mainforms],"ResourceName");
                    System.Console.WriteLine("Adding resource " + cM.ResourceName);

					//Load Image if there is any
					XmlNode image=nlMainFormResources[mainforms].SelectSingleNode(".//Image");
					if (image!=null)
					{
						string imageinnerdata=image.InnerText;
						XmlSerializer serializer= new System.Xml.Serialization.XmlSerializer(typeof(byte[]));
						System.IO.StringReader myr=new StringReader(imageinnerdata);
					
						byte[] imgdata=(byte[])serializer.Deserialize(myr);
						Bitmap myBitmap=new Bitmap(new MemoryStream(imgdata));
						cM.Image=myBitmap;
					}
				
					/*****************Localized Forms:start***********************/
					XmlNodeList nlLocalizedForms =nlMainFormResources[mainforms].SelectNodes(".//LocalizedForm");
					for (int locforms=0;locforms<nlLocalizedForms.Count;locforms++)
					{
						XmlNode curlocform=nlLocalizedForms[locforms];
						clsLocalizedForm cL=new clsLocalizedForm();
						cL.AssemblyFilepath=GetAttribute(curlocform,"AssemblyFilepath");
						cL.FilePath=GetAttribute(curlocform,"FilePath");
						cL.Language=GetAttribute(curlocform,"Language");
						cL.LanguageISO=GetAttribute(curlocform,"LanguageISO");
						cL.ResourceName=GetAttribute(curlocform,"ResourceName");
                        System.Console.WriteLine("Adding localized resource " + cL.ResourceName);

						//Load Image if there is any
						XmlNode image_lf=curlocform.SelectSingleNode(".//Image");
						if (image_lf!=null)
						{
							string imageinnerdata=image_lf.InnerText;
							XmlSerializer serializer= new System.Xml.Serialization.XmlSerializer(typeof(byte[]));
							System.IO.StringReader myr=new StringReader(imageinnerdata);
					
							byte[] imgdata=(byte[])serializer.Deserialize(myr);
							Bitmap myBitmap=new Bitmap(new MemoryStream(imgdata));
							cL.Image=myBitmap;
						}
							
						//load visual properties
						XmlNodeList nlVisualProperties=curlocform.SelectNodes("./VisualProperties/VisualProperty");
						if (nlVisualProperties!=null)
						{
							for (int visprop=0;visprop<nlVisualProperties.Count;visprop++)
							{
								string propTypeString=GetAttribute(nlVisualProperties[visprop],"PropertyType");
								string propname=GetAttribute(nlVisualProperties[visprop],"PropertyKey");

								object loadedPropertyValue=null;
                                // Bitmaps and icons are stored as XmlSerializer byte[] text in the
                                // ImageContent attribute. Other types are deserialized from the
                                // node's inner XML using the type resolved from the assembly.
                                if (propTypeString.StartsWith("System.Drawing.Bitmap"))
                                {
                                    string imageinnerdata = GetAttribute(nlVisualProperties[visprop], "ImageContent");
                                    XmlSerializer serializer = new System.Xml.Serialization.XmlSerializer(typeof(byte[]));
                                    System.IO.StringReader myr = new StringReader(imageinnerdata);

                                    byte[] imgdata = (byte[])serializer.Deserialize(myr);
                                    Bitmap myBitmap = new Bitmap(new MemoryStream(imgdata));
                                    loadedPropertyValue = myBitmap;

                                }
                                else if (propTypeString.StartsWith("System.Drawing.Icon"))
                                {
                                    //load data
                                    string imageinnerdata = GetAttribute(nlVisualProperties[visprop], "ImageContent");
                                    XmlSerializer serializer = new System.Xml.Serialization.XmlSerializer(typeof(byte[]));
                                    System.IO.StringReader myr = new StringReader(imageinnerdata);

                                    byte[] imgdata = (byte[])serializer.Deserialize(myr);
                                    Icon loadedIcon = new Icon(new MemoryStream(imgdata));

                                    loadedPropertyValue = loadedIcon;

                                }
                                else if (propTypeString.StartsWith("System.Drawing.Font,"))
                                {
                                    loadedPropertyValue = LoadFont(nlVisualProperties[visprop]);
                                }
                                else
                                {
                                    //load with other deserializer
                                    Type stype = GetVisualPropertyType(cA.FullFilepath, propTypeString);
                                    XmlSerializer serializer = new System.Xml.Serialization.XmlSerializer(stype);
                                    loadedPropertyValue = serializer.Deserialize(new System.IO.StringReader(nlVisualProperties[visprop].InnerText));
                                }
								cL.VisualProperties.propNames.Add(propname);
								cL.VisualProperties.propValues.Add(loadedPropertyValue);
							}
						}
						cM.LocalizedForms.Add(cL);
						/*****************Localized Form:end***********************/
					}		
					cA.MainForms.Add(cM);
					
					try
					{
						//Open themainform resource
						int dot=cM.ResourceName.LastIndexOf(".resources");
						string resourcename=cM.ResourceName.Substring(0,dot);
						ResourceManager rm=new ResourceManager(resourcename,globalassem);
						// The resource set is the assembly's own neutral one, so that no satellite
						// beside it changes the originals. cM.ResourceSet stays null if this fails,
						// and the later foreach over it would then throw.
						System.Resources.ResourceSet rs=rm.GetResourceSet(CultureInfo.InvariantCulture,true,true);
						cM.ResourceSet=rs;
						cM.IsStringResource=clsHelpFunctions.IsStringResource(rs);

					}
					catch (Exception ex)
					{
                        clsModule.ShowError("Error could not set resourceset", ex);
					}
					
				}
				/*****************MainForm Resources:end***********************/

				//Asisgn value
				TRANSLATED_ASSEMBLY=cA;
			}
			/*****************Assemblies:end***********************/

            //load properties
            string innerXmlProperties = nProject.SelectSingleNode("//ProjectPropertiesNode").InnerXml;
            ProjectProperties.Instance.xmlhelper.LoadXml(innerXmlProperties);
            #endregion
		}
		#endregion
		private static Font LoadFont(XmlNode no)
		{
            try
            {
                string fontfamily = no.Attributes["FontFamily"].Value;

                //use local english culture info
                string emSizeString = no.Attributes["emSize"].Value;
                float femSize=0;
                // The size is parsed with the current culture first, then with ',' replaced by
                // '.', then with '.' replaced by ','. This way, for example, "8.25" and "8,25"
                // both load whatever decimal separator the machine uses.
                try { femSize = float.Parse(emSizeString, NumberStyles.Float); }
                catch
                {
                    try
                    {
                        emSizeString = emSizeString.Replace(",", ".");
                        femSize = float.Parse(emSizeString, NumberStyles.Float);
                    }
                    catch
                    {
                        emSizeString = emSizeString.Replace(".", ",");
                        femSize = float.Parse(emSizeString, NumberStyles.Float);
                    }
                   
                    
                }

                bool bold = no.Attributes["Bold"].Value == bool.TrueString;
                bool italic = no.Attributes["Italic"].Value == bool.TrueString;
                bool strikeout = no.Attributes["Strikeout"].Value == bool.TrueString;
                bool underline = no.Attributes["Underline"].Value == bool.TrueString;
                FontStyle fs = FontStyle.Regular;
                if (bold) fs |= FontStyle.Bold;
                if (italic) fs |= FontStyle.Italic;
                if (strikeout) fs |= FontStyle.Strikeout;
                if (underline) fs |= FontStyle.Underline;
                // LoadFont returns null on any failure. A null value is then stored as the
                // property's value.
                return new Font(fontfamily, femSize, fs);
            }
            catch (Exception ex)
            {
                clsModule.ShowError("Error", ex);
            }
            return null;
		}
        /// <summary>
        /// This method returns the type named by a type string
        /// </summary>
        /// <param name="assembly_filepath"></param>
        /// <param name="type_name"></param>
        /// <returns></returns>
        private static Type GetVisualPropertyType(string assembly_filepath,string type_name)
        {
            //example:  type="System.Windows.Forms.AnchorStyles, System.Windows.Forms, Version=1.0.5000.0, Culture=neutral, PublicKeyToken=b77a5c561934e089"
            //convert to real types
            int separatorindex = type_name.IndexOf(",");
            string realTypeName = type_name.Substring(0, separatorindex);
            string realAssemblyName = type_name.Substring(separatorindex + 1).Split(',')[0].Trim();
            type_name = realTypeName;


            //look in the actual assembly too
            Assembly globalassem = Assembly.LoadFrom(assembly_filepath);
            Type[] types=globalassem.GetTypes();
            for (int i = 0; i <= types.GetUpperBound(0); i++)
                if (types[i].FullName == type_name) return types[i];



            //start looking in the system assemblies
            // The framework folder is the one of the running core library, on Windows
            // <Windows>\Microsoft.NET\Framework\<runtime version>\.
            string sysdir = Path.GetDirectoryName(typeof(object).Assembly.Location) + "\\";

            // The file is the assembly name up to its first comma, without version or key parts.
            // An assembly that is not there, such as a library beside the translated assembly, is
            // looked up in the referenced assemblies below.
            Type[] systypes = new Type[0];
            try
            {
                Assembly systemassem = Assembly.LoadFrom(sysdir + realAssemblyName + ".dll");
                systypes = systemassem.GetTypes();
            }
            catch (FileNotFoundException) { }
            for (int i = 0; i <= systypes.GetUpperBound(0); i++)
                if (systypes[i].FullName == type_name) return systypes[i];


            //look in the reference assemblies
            AssemblyName[] asns = globalassem.GetReferencedAssemblies();
            System.Collections.ArrayList visassems=new System.Collections.ArrayList();
            for (int asn_num = 0; asn_num <= asns.GetUpperBound(0); asn_num++)
            {
                string name = "";
                string fullname = "";
                try { name = asns[asn_num].Name; }
                catch { }
                try { fullname = asns[asn_num].FullName; }
                catch { }

                Assembly visassem = null;
                try { visassem = Assembly.LoadFrom(Path.GetDirectoryName(assembly_filepath) + "\\" + name + ".exe"); }
                catch { try { visassem = Assembly.LoadFrom(Path.GetDirectoryName(assembly_filepath) + "\\" + name + ".dll"); } catch { try { visassem = Assembly.Load(fullname); } catch { } } }
                visassems.Add(visassem);
            }

            for (int i = 0; i < visassems.Count; i++)
            {
                // References that failed to load are null here and are passed over.
                Assembly curassem = (Assembly)visassems[i];
                if (curassem == null) continue;
                Type[] curtypes = curassem.GetTypes();
                for (int j = 0; j <= curtypes.GetUpperBound(0); j++)
                    if (curtypes[j].FullName==type_name) return curtypes[j];
            }

            return Type.GetType(type_name);
        }

		#region This function creates the global project.FILEPATH file and the respective language resources

		/// <summary>
		/// This class includes resource generation
		/// </summary>
        private static void ResourceGenerationDotNet1_1(clsAssembly cA, string langiso)
        {
            string resource_embedding = "";
            #region For the provided assembly create a resourcefile and add it to the resource_embedding string
            for (int i = 0; i < cA.MainForms.Count; i++)
            {
                #region For every mainform in cA. Add this file to the resource_embedding string for the particular assembly (cA = currentassembly)

                clsMainForm cM = (clsMainForm)(cA.MainForms[i]);
                clsLocalizedForm cL = cM.GetLocalizedForm(langiso);
                // Forms with no localized form for this language get no .resources file and no
                // /embed switch.
                if (cL != null)
                {
                    // The intermediate .resources file is written next to the main assembly and is
                    // later embedded from that path. Its name holds the namespace, so that forms of
                    // one name in two namespaces do not overwrite each other's file.
                    string outputResourcename = cM.Namespace + "." + cM.Name + "." + cL.LanguageISO + ".resources";
                    string cultureResourcePath = cA.MainDirectory + outputResourcename;
                    ResourceWriter rw = new ResourceWriter(cultureResourcePath);

                    try
                    {
                        //add string values
                        ArrayList addedVisualResources = new ArrayList();
                        // Each entry is routed by the first matching rule: string resource,
                        // translatable string, visual property, otherwise a copy of the original
                        // value. Every AddResource swallows its own failure, so one bad value does
                        // not stop the file from being written.
                        foreach (DictionaryEntry de in cM.ResourceSet)
                        {
                            //get item
                            if (cM.IsStringResource)
                            {
                                DataRow dr = FindRowWithKey(cL,de.Key.ToString());
                                // String-only resources drop keys that have no row in the
                                // translation table. The satellite then lacks them, and the
                                // ResourceManager falls back to the neutral resource for those
                                // keys.
                                if (dr == null)
                                {
                                    continue;
                                }
                                if (dr["not_translate"].ToString() == bool.TrueString)
                                {
                                    try
                                    {
                                        rw.AddResource(de.Key.ToString(), de.Value);
                                    }
                                    catch { }
                                }
                                else
                                {
                                    try
                                    {
                                        rw.AddResource(de.Key.ToString(), dr["value"]);
                                    }
                                    catch{}
                                }
                            }
                            else if (clsModule.ShouldCheckItem(de.Value, de.Key.ToString()))
                            {
                                // A key with no row is skipped, as in the string branch above.
                                DataRow dr = FindRowWithKey(cL, de.Key.ToString());
                                if (dr == null)
                                {
                                    continue;
                                }
                                if (dr["not_translate"].ToString() == bool.TrueString)
                                {
                                    try
                                    {
                                        rw.AddResource(de.Key.ToString(), de.Value);
                                    }
                                    catch{}
                                }
                                else if (dr["value"].ToString() != "")
                                {
                                    try
                                    {
                                        rw.AddResource(de.Key.ToString(), dr["value"]);
                                    }
                                    catch{}
                                }
                                else
                                {
                                    try
                                    {
                                        rw.AddResource(de.Key.ToString(), de.Value);
                                    }
                                    catch{}
                                }
                            }
                            else if (cL.VisualProperties.IsVisualProperty(de.Key.ToString()))
                            {
                               
                                    addedVisualResources.Add(de.Key.ToString());
                                    try
                                    {
                                        rw.AddResource(de.Key.ToString(), cL.VisualProperties.GetPropertyValue(de.Key.ToString()));
                                    }
                                    catch { }
                            }
                            else
                            {
                                try
                                {
                                rw.AddResource(de.Key.ToString(), de.Value);
                            }
                            catch { }
                            }
                        }


                        // Visual properties that have no key in the original resource set are
                        // written after the loop. The addedVisualResources list prevents a key
                        // from being added twice, which ResourceWriter would reject.
                        for (int visres = 0; visres < cL.VisualProperties.Count; visres++)
                        {
                            if (addedVisualResources.IndexOf(cL.VisualProperties.propNames[visres].ToString()) == -1)
                            {
                                try
                                {
                                    rw.AddResource(cL.VisualProperties.propNames[visres].ToString(), cL.VisualProperties.GetPropertyValue(cL.VisualProperties.propNames[visres].ToString()));
                                }
                                catch { }
                            }
                        }
                        rw.Generate();
                        rw.Close();
                        // Each generated file is embedded under the manifest name
                        // Namespace.Name.<iso>.resources. That name is what the ResourceManager in
                        // the main assembly looks up, so it must match the neutral resource name
                        // with the culture inserted before ".resources".
                        resource_embedding += " /embed:\"" + cultureResourcePath + "\",\"" + outputResourcename + "\"";
                    }
                    finally
                    {
                        if (rw != null) rw.Dispose();
                    }
                }
                #endregion
            }
            #endregion

            #region Build all resources together using al.exe

            //
            //use strong signing if nessessary
            //

            System.Diagnostics.Process pr1 = new Process();
            try
            {
                pr1.StartInfo.FileName = AL_PATH;
                pr1.StartInfo.CreateNoWindow = true;
                pr1.StartInfo.RedirectStandardOutput = true;
                pr1.StartInfo.UseShellExecute = false;


                //ensure that the output directory exists
                string langdir = cA.MainDirectory + langiso + "\\";
                if (!Directory.Exists(langdir))
                    Directory.CreateDirectory(langdir);
                // The satellite goes to <MainDirectory><iso>\<AssemblyName>.resources.dll. The
                // runtime probes this folder and file name for the culture, which is why the
                // directory is created just above.
                pr1.StartInfo.Arguments = "/t:lib " + resource_embedding + " /culture:" + langiso + " /out:\"" + cA.MainDirectory + langiso + "\\" + cA.AssemblyName + ".resources.dll\"";

                //include strong name signing if nessessary
                if (cA.DotNetKeyFilepath != "")
                {
                    // The key path is resolved against the project file's directory, not the
                    // process working directory. The build stops before al.exe is started if the
                    // key file is missing, so an unsigned satellite is never produced for a signed
                    // assembly.
                    if (!System.IO.File.Exists(clsHelpFunctions.GetAbsolutePath(System.IO.Path.GetDirectoryName(PROJECT_FILE), cA.DotNetKeyFilepath)))
                        throw new Exception("Error Assembly Key File for Strong Name Signing could not be found ! Assembly Filepath :" + cA.Filepath);

                    pr1.StartInfo.Arguments += " /keyfile:\"" + clsHelpFunctions.GetAbsolutePath(System.IO.Path.GetDirectoryName(PROJECT_FILE), cA.DotNetKeyFilepath) + "\"";
                }

                pr1.Start();
                // Busy-waits on the linker without sleeping, so this thread keeps a core busy
                // until al.exe exits. Standard output is redirected but never read, so if the
                // linker writes more than the pipe buffer holds it can block while this loop keeps
                // spinning.
                do { } while (!pr1.HasExited);
            }
            finally
            {
                if (pr1 != null) pr1.Dispose();
            }
            #endregion
        }

        public static DataRow FindRowWithKey(clsLocalizedForm cL, string key)
        {
            System.Data.DataRow[] rows;
            // Each value is quoted for a DataTable.Select filter, where a single quote is escaped
            // by doubling it. For example, O'Neil becomes 'O''Neil'. Only the first matching row
            // is used.
            rows = DT.Select("key='" + EscapeFilterValue(key) + "' and assembly='" + EscapeFilterValue(cL.AssemblyFilepath) + "' and resource='" + EscapeFilterValue(cL.ResourceName) + "'");
            if (rows.GetUpperBound(0) >= 0)
                return rows[0];
            else return null;
        }

        private static string EscapeFilterValue(string value)
        {
            if (value == null) return value;
            return value.Replace("'", "''");
        }
        #endregion

    }
	#endregion
}
