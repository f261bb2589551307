/*
 * Describes file types and their extensions. Equality and hashing in both classes use Name alone,
 * so Description, Parameters, Extensions and Icon never affect set or dictionary lookups.
 */
using System;
using System.Collections.Generic;

namespace Dazzle.Model
{
  public class FileExtension
  {
    public string Name { get; private set; }

    public FileExtension(string name)
    {
      Name = name;
    }

    public override int GetHashCode()
    {
      return Name.GetHashCode();
    }
    public override bool Equals(object obj)
    {
      return Equals(obj as FileExtension);
    }

    /// <summary>
    /// Ordinal, case-sensitive comparison, so ".TXT" and ".txt" are different extensions.
    /// </summary>
    public bool Equals(FileExtension e)
    {
      return e != null && Name.Equals(e.Name);
    }
  }

  public class FileType
  {
    public string Name { get; private set; }
    public string Description { get; private set; }
    public IList<FileExtension> Extensions { get; private set; }
    public string Parameters { get; private set; }

    /// <summary>
    /// Public field that is not part of equality.
    /// </summary>
    public IIcon Icon;

    public FileType(
      string name, string description, 
      string parameters)
    {
      Name = name;
      Description = description;
      // Starts empty, and callers fill it through the list because the property has no public
      // setter.
      Extensions = new List<FileExtension>();
      Parameters = parameters;
    }

    public override bool Equals(object obj)
    {
      return Equals(obj as FileType);
    }

    public bool Equals(FileType other)
    {
      if (other == null)
        return false;

      return Name.Equals(other.Name);
    }

    public override int GetHashCode()
    {
      if (Name == null)
        return 0;

      return Name.GetHashCode();
    }
  }
}
