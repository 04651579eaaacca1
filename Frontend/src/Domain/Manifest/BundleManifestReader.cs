/*
 * Parses the Burn bootstrapper application data XML into a BundleManifest. The public Read opens
 * the file through IFileSystem, checks the root element and hands it to the private Read, which
 * takes bundle properties from WixBundleProperties and gathers prerequisites and packages from
 * matching elements anywhere under the root. Missing attributes become null, false or 0 through
 * the attribute extensions, while a missing file or required element throws.
 */
namespace Frontend.Domain.Manifest
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using Core;
    using Extensions;
    using IO;
    using System.Xml.Linq;

    public sealed class BundleManifestReader : IBundleManifestReader
    {
        private readonly IFileSystem _fileSystem;
        /// <summary>
        /// Element names in the manifest are qualified with this namespace; attribute names are
        /// not, so attributes are looked up by bare name.
        /// </summary>
        private readonly XNamespace _namespace;

        public BundleManifestReader(IFileSystem fileSystem)
        {
            if (fileSystem == null)
            {
                throw new ArgumentNullException("fileSystem");
            }
            _fileSystem = fileSystem;
            _namespace = "http://schemas.microsoft.com/wix/2010/BootstrapperApplicationData";
        }

        public BundleManifest Read(FilePath path)
        {
            var file = _fileSystem.GetFile(path);
            if (!file.Exists)
            {
                // The message and the FileName property both carry the full path.
                throw new FileNotFoundException("Could not find bootstrapper manifest file at '" + path.FullPath + "'.", path.FullPath);
            }
            using (var stream = file.OpenRead())
            {
                var document = XDocument.Load(stream);
                // Element on a document only matches the root itself, so a document rooted under
                // another name or namespace is rejected.
                var element = document.Element(_namespace + "BootstrapperApplicationData");
                if (element == null)
                {
                    throw new InvalidOperationException("Bootstrapper manifest is missing 'BootstrapperApplicationData' element.");
                }
                return Read(element);
            }
        }

        private BundleManifest Read(XElement element)
        {
            var bundle = element.Element(_namespace + "WixBundleProperties");
            if (bundle == null)
            {
                throw new InvalidOperationException("Bootstrapper manifest is missing 'WixBundleProperties' element.");
            }

            // PerMachine is true only when the attribute reads "yes".
            return new BundleManifest(
                bundle.Attribute("Id").ReadStringValue(),
                bundle.Attribute("DisplayName").ReadStringValue(),
                bundle.Attribute("UpgradeCode").ReadStringValue(),
                bundle.Attribute("PerMachine").ReadYesNoValue(),
                ReadPrereqs(element),
                ReadPackages(element));
        }

        private List<BundlePrereq> ReadPrereqs(XElement root)
        {
            var result = new List<BundlePrereq>();

            // Descendants searches the whole tree in document order, not only direct children.
            foreach (var element in root.Descendants(_namespace + "WixMbaPrereqInformation"))
            {
                // Each prerequisite keeps only its package id.
                result.Add(new BundlePrereq(
                    element.Attribute("PackageId").ReadStringValue()));
            }

            return result;
        }

        private List<BundlePackage> ReadPackages(XElement root)
        {
            var result = new List<BundlePackage>();

            foreach (var element in root.Descendants(_namespace + "WixPackageProperties"))
            {
                // Absent sizes read as 0, but a non-numeric size throws and aborts the whole read.
                result.Add(new BundlePackage(
                        element.Attribute("Package").ReadStringValue(),
                        element.Attribute("Vital").ReadYesNoValue(),
                        element.Attribute("DisplayName").ReadStringValue(),
                        element.Attribute("DownloadSize").ReadLongValue(),
                        element.Attribute("PackageSize").ReadLongValue(),
                        element.Attribute("InstalledSize").ReadLongValue(),
                        element.Attribute("PackageType").ReadStringValue(),
                        element.Attribute("Permanent").ReadYesNoValue(),
                        element.Attribute("Version").ReadStringValue(),
                        element.Attribute("InstallCondition").ReadStringValue(),
                        element.Attribute("ProductCode").ReadStringValue(),
                        element.Attribute("UpgradeCode").ReadStringValue()
                    ));
            }
            // Packages keep their manifest order, as do prerequisites.
            return result;
        }
    }
}
