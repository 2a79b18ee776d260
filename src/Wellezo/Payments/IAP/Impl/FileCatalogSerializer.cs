/*
 * Stores the serialized catalog as text in a single file at filePath, supplying the presence, read
 * and write steps used by JsonCatalogSerializerCommon.
 */
using System.IO;
using UnityEngine;
using Wellezo.Dravalin.Services.Common;

namespace Wellezo.Payments.IAP.Impl
{
    public class FileCatalogSerializer : JsonCatalogSerializerCommon
    {
        private readonly string filePath;
        public FileCatalogSerializer(string filePath)
        {
            this.filePath = filePath;
        }

        protected override bool IsCatalogPresent()
        {
            return File.Exists(filePath);
        }

        protected override string ReadCatalog()
        {
            return File.ReadAllText(filePath);
        }

        protected override void WriteCatalog(string contents)
        {
            // Creates any missing parent directories first, because File.WriteAllText fails when
            // the directory does not exist.
            Directory.CreateDirectory(Path.GetDirectoryName(filePath));
            File.WriteAllText(filePath, contents);
        }
    }
}
