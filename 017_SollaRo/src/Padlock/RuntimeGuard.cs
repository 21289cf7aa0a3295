// Stands in for the obfuscator's runtime string table, whose encoded data is not in the source: it holds no strings.
namespace SollaRo.Padlock {
    internal static class RuntimeGuard {
        internal static class ClassNameTableApi {
            internal static string ClassNameByIndex(int index) {
                return null;
            }
        }
    }
}
