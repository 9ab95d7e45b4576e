/*
 * Carries the inputs that GetConnectUI reads: the root entry in temp, project and linked
 * attachments matched by ID, and two switches for pairing and linking.
 */
using System.Collections.Generic;
using Seltevel.ProjectSetup;
using Fusion;

namespace Seltevel.Attachments
{
    public class ConnectUIOptions
    {
        public List<FileAttachment> ProjFiles = new List<FileAttachment>();

        public List<FileAttachment> LinkedFile = new List<FileAttachment>();

        public ConnectFiles temp;

        public bool canPairMapFiles;
        public bool canLinkAllFiles;
    }
}
