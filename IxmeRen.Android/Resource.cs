/*
 * Silences missing-documentation warnings and, on first use of Resource, updates resource ID
 * values.
 */
#pragma warning disable 1591

namespace IxmeRen.Android
{
	[global::System.CodeDom.Compiler.GeneratedCodeAttribute("Xamarin.Android.Build.Tasks", "13.2.2.120")]
	public partial class Resource
	{
		/// <summary>
		/// Runs once per app domain, before any instance or static member of Resource is first
		/// used.
		/// </summary>
		static Resource()
		{
			global::Android.Runtime.ResourceIdManager.UpdateIdValues();
		}
	}
}
#pragma warning restore 1591
