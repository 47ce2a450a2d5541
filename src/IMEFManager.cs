/*
 * Exposes MEF-style operations: satisfying one part's imports once, fetching an exported value by
 * type, and disposal.
 */
namespace GisCore
{
    public interface IMEFManager
    {
        void SatisfyImportOnce(object attributedPart);
        void Dispose();
        T GetExportedValue<T>();
    }
}
