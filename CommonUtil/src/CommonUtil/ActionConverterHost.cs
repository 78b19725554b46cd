using PRIVEVEX.Noah.CommonUtil;
using ICSharpCode.SharpZipLib.Zip;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using static log4net.l;

namespace CommonUtil
{
	/// <summary>
	/// Hosts the .NET action converters that come with the system update: the Converters/ entries
	/// of SystemUpdate\Schemas.zip, unpacked to SystemUpdate\Converters. A converter is a public class
	/// with a parameterless constructor and this host's own two members,
	/// List&lt;Tuple&lt;short, short, short, bool&gt;&gt; GetActionConverterInf() (data type, from format,
	/// to format, validate) and byte[] ConvertData(short dataType, short fromFormat, short toFormat, byte[] data).
	/// When the system update changes, the schema files are installed, the converters reloaded and
	/// Updated raised.
	/// </summary>
	public sealed class ActionConverterHost
	{
		private static readonly Lazy<ActionConverterHost> _instance = new Lazy<ActionConverterHost>(
			() => new ActionConverterHost()
		);

		public static ActionConverterHost Instance
		{
			get
			{
				return _instance.Value;
			}
		}

		public event EventHandler Updated = delegate { };

		/// <summary>
		/// Version of the system update the converters were unpacked from (-1 when there is none).
		/// </summary>
		public int HostingSystemUpdateVersion { get; private set; }

		private readonly object _locker = new object();
		private List<object> _converters = new List<object>();

		private ActionConverterHost()
		{
			SystemUpdateHelper.Instance.SystemUpdateEventHandler += SystemUpdated;
			LoadConverters();
			SystemUpdateHelper.Instance.PerformRequiredUpdate();
		}

		private static string ConvertersPath
		{
			get { return Path.Combine(Util.GetSystemUpdatePath(), "Converters"); }
		}

		private void SystemUpdated(object sender, EventArgs e)
		{
			try
			{
				SystemUpdateHelper.Instance.ExtractAndInstallSchemaFiles();
			}
			catch (Exception ex)
			{
				log.ErrorFormat("ActionConverterHost.SystemUpdated: Installing the schema files failed: {0}", ex);
			}
			try
			{
				UnpackConverters();
				LoadConverters();
			}
			catch (Exception ex)
			{
				log.ErrorFormat("ActionConverterHost.SystemUpdated: Loading the converters failed: {0}", ex);
				return;
			}
			Updated(this, EventArgs.Empty);
		}

		private void UnpackConverters()
		{
			List<string> entries;
			var zipFile = new ZipFile(Path.Combine(Util.GetSystemUpdatePath(), "Schemas.zip"));
			try
			{
				entries = zipFile.Cast<ZipEntry>().Where(z => z.IsFile && z.Name.StartsWith("Converters/")).Select(z => z.Name).ToList();
			}
			finally
			{
				zipFile.Close();
			}
			Directory.CreateDirectory(ConvertersPath);
			foreach (string entry in entries)
			{
				File.WriteAllBytes(Path.Combine(ConvertersPath, Path.GetFileName(entry)), SystemUpdateHelper.Instance.GetFileFromExternalSystemUpdate(entry));
			}
		}

		private void LoadConverters()
		{
			var converters = new List<object>();
			if (Directory.Exists(ConvertersPath))
			{
				foreach (string file in Directory.GetFiles(ConvertersPath, "*.dll"))
				{
					// Loaded from bytes: the file stays free for the next update.
					foreach (Type type in Assembly.Load(File.ReadAllBytes(file)).GetExportedTypes())
					{
						if (!type.IsAbstract && type.GetConstructor(Type.EmptyTypes) != null && InfMethod(type) != null && ConvertMethod(type) != null)
						{
							converters.Add(Activator.CreateInstance(type));
							if (log.IsDebugEnabled) log.DebugFormat("ActionConverterHost.LoadConverters: {0} from {1}", type, file);
						}
					}
				}
			}
			lock (_locker)
			{
				_converters = converters;
				HostingSystemUpdateVersion = SystemUpdateHelper.Instance.GetCurrentExternalVersion();
			}
		}

		public List<Tuple<short, short, short, bool>> GetActionConverterInf()
		{
			lock (_locker)
			{
				return _converters.SelectMany(GetInf).ToList();
			}
		}

		public byte[] ConvertData(short dataType, short fromFormat, short toFormat, byte[] data)
		{
			object converter;
			lock (_locker)
			{
				converter = _converters.FirstOrDefault(c => GetInf(c).Any(i => i.Item1 == dataType && i.Item2 == fromFormat && i.Item3 == toFormat));
			}
			if (converter == null)
			{
				throw new InvalidOperationException(string.Format("ActionConverterHost.ConvertData: No converter for datatype {0} from {1} to {2}", dataType, fromFormat, toFormat));
			}
			return (byte[])ConvertMethod(converter.GetType()).Invoke(converter, new object[] { dataType, fromFormat, toFormat, data });
		}

		private static List<Tuple<short, short, short, bool>> GetInf(object converter)
		{
			return (List<Tuple<short, short, short, bool>>)InfMethod(converter.GetType()).Invoke(converter, null);
		}

		private static MethodInfo InfMethod(Type type)
		{
			MethodInfo m = type.GetMethod("GetActionConverterInf", Type.EmptyTypes);
			return m != null && m.ReturnType == typeof(List<Tuple<short, short, short, bool>>) ? m : null;
		}

		private static MethodInfo ConvertMethod(Type type)
		{
			MethodInfo m = type.GetMethod("ConvertData", new[] { typeof(short), typeof(short), typeof(short), typeof(byte[]) });
			return m != null && m.ReturnType == typeof(byte[]) ? m : null;
		}
	}
}
