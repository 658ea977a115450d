/*
 * Asynchronous cursor: Next() returns a Task<bool>, and Current exposes a T.
 */
using System.Threading.Tasks;
using System.Runtime.CompilerServices;

namespace AlleNia
{
    public interface IAsyncEnumerator<T>
    {
        Task<bool> Next();
        T Current { get; }
    }
}
