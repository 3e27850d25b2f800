namespace Devart.Data.Marketo
{
  /// <summary>
  /// How a field's value is read: from the record's own JSON (Default), downloaded from the
  /// record's url (Binary), or from content that the callers name only by letter.
  /// </summary>
  internal enum ContentReadMode
  {
    Default,
    Binary,
    c,
    d,
    e
  }
}
