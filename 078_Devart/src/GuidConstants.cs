/*
 * Holds a single fixed provider Guid as a shared read-only value.
 */
using System;
using Devart.Shell.Vs;
using Devart.Common;
using Devart.Shell;

internal class GuidConstants
{
	public static readonly Guid ProviderGuid = new Guid("84F96DFF-6A15-4a59-89E5-4C5A184479FE");
}
