/*
 * Pairs a language service instance with its service id, display name and package id.
 */
using System;

internal class LanguageServiceInfo
{
	public Guid serviceId;
	public string displayName;
	public Guid packageId;
	public Devart.Shell.LanguageService.ILanguageService languageService;
}
