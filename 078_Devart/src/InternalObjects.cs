/*
 * Holds simple data carriers: a document registration entry with class id, package id, title and
 * icon, and three sequential-layout value structs for a grid position, a grid extent, and a
 * provider id with an index. Each constructor only copies its arguments into public, mutable
 * fields.
 */
using System;
using System.Drawing;
using System.Resources;
using System.Runtime.InteropServices;

internal sealed class DocumentEntry
{
	public Guid ClassId;
	public Guid PackageId;
	public string Title;
	public Image Icon;

	public DocumentEntry(Guid classId, Guid packageId, string title, Image icon)
	{
		this.ClassId = classId;
		this.PackageId = packageId;
		this.Title = title;
		this.Icon = icon;
	}
}

/// <summary>
/// Sequential layout keeps the fields in declared order in memory, X then Y.
/// </summary>
[StructLayout(LayoutKind.Sequential)]
internal struct GridPosition
{
	public int X;
	public int Y;

	public GridPosition(int x, int y)
	{
		this.X = x;
		this.Y = y;
	}
}

[StructLayout(LayoutKind.Sequential)]
internal struct GridExtent
{
	public int Width;
	public int Height;

	public GridExtent(int width, int height)
	{
		this.Width = width;
		this.Height = height;
	}
}

[StructLayout(LayoutKind.Sequential)]
internal struct ProviderIndex
{
	public Guid ProviderId;
	public int Index;

	public ProviderIndex(Guid providerId, int index)
	{
		this.ProviderId = providerId;
		this.Index = index;
	}
}
