/*
 * Declares scramble generation for an event code, either as one string returned synchronously or
 * as a requested count of attempts produced asynchronously.
 */
using Elmezo.Entity;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Elmezo.Services.Interfaces
{

    public interface IScrambleGenerator
    {
        string GenerateScramble(string eventCode);
        Task<List<ScrambleAttempt>> GenerateScrambles(string eventCode, int scrambleCount);
    }

}
