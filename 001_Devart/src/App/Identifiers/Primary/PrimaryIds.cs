/*
 * Holds three fixed Guid identifiers as read-only static fields, shared within the assembly and
 * built once at type initialization.
 */
using System;
using App.Identifiers.Secondary;
using System.Diagnostics.CodeAnalysis;

namespace App.Identifiers.Primary
{
	internal static class PrimaryIds
	{
		public static readonly Guid PrimaryId1 = new Guid("{84F96DFF-6A15-4A59-89E5-4C5A184479FE}");

		public static readonly Guid PrimaryId2 = new Guid("{D99C37A0-46DA-4897-B4F0-36C0C02AB2B0}");

		public static readonly Guid PrimaryId3 = new Guid("{28FA5BC3-03B5-4A74-91D8-F5F6218EC19B}");
	}
}
