/*
 * Declares an empty internal class for the Graph services, of the same kind as ServiceUtilsLog,
 * which ServiceUtils passes as the type argument of Log<T>.
 */
using UnityEngine;

using Wellezo.Core.Util;
using Wellezo.Core.Tasks;
using Wellezo.Dravalin.Services.Common;
using Wellezo.Core.ZLogger;

namespace Wellezo.Dravalin.Services.Graph
{
    internal class GraphInternalUtilsLog {}
}
