/*
 * Declares GoogleNbHelper with no members, so it holds no state or behaviour.
 */
using log4net;
using Google.Apis.Drive.v2.Data;
using ValbeRix.Domino;
using Google.Apis.Drive.v2;
using Google.Apis.Http;
using NRtfTree.Core.Util;

namespace ValbeRix.Notebook.Google
{
    class GoogleNbHelper
    {
    }
}
