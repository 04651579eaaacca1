/*
 * Reports the end of a Burn run: status, result, restart need and, on failure, the error's text,
 * type, package id and code.
 */
using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;

namespace Frontend.Domain.Messages
{
    public class BurnDoneMessage 
    {
        public int Status { get; set; }
        public Result Result { get; set; }
        public ApplyRestart Restart { get; set; }
        public string ErrorMessage { get; set; }
        public ErrorType ErrorType { get; set; }
        public string ErrorPackageId { get; set; }
        public int ErrorCode { get; set; }
    }
}
