/*
 * Contract for persisting a CachedCatalog: Load returns the catalog or a CatalogSerializerError,
 * and Save reports its outcome as a Result.
 */
using Wellezo.Core.Util;

namespace Wellezo.Payments.IAP.Impl
{
    public abstract class CatalogSerializerBase
    {
        public abstract Result<CachedCatalog, CatalogSerializerError> Load();

        public abstract Result Save(CachedCatalog catalog);
    }
}
