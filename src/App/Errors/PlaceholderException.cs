/*
 * Creates one shared exception object the first time the type is used. The static constructor runs
 * the startup initializer and loader and then builds the instance. The private constructor asks
 * LicenseManager to validate the type first. GetInnerException always returns null.
 */
using System;
using AsnLicensing;
using System.Windows.Forms;
using System.Security.Cryptography;
using System.Runtime.CompilerServices;
using System.ComponentModel;

using Startup;
using LicenseSupport;

namespace App.Errors
{
	[Serializable]
	[LicenseProvider(typeof(AsnLicenseProvider))]
	internal sealed class PlaceholderException : Exception
	{
		/// <summary>
		/// Set only by the static constructor, so GetInstance hands every caller the same object.
		/// </summary>
		private static readonly PlaceholderException instance;

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static PlaceholderException GetInstance()
		{
			return instance;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		static PlaceholderException()
		{
			Initializer.Initialize();
			Bootstrapper.EnsureLoaded();
			instance = new PlaceholderException();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private PlaceholderException()
		{
			// LicenseManager.Validate throws if the provider grants no license, so the instance is
			// never created in that case.
			LicenseManager.Validate(typeof(PlaceholderException));
			Bootstrapper.EnsureLoaded();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal Exception GetInnerException()
		{
			return null;
		}
	}
}
