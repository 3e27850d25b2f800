namespace Devart.Data.Marketo
{
  /// <summary>
  /// Where a table's fields are described: by the static catalog only (Default), or also by one
  /// of the service's describe calls (b, c, d, as MarketoObjectStore.LoadObject chooses).
  /// </summary>
  internal enum LoadMode
  {
    Default,
    b,
    c,
    d
  }
}
