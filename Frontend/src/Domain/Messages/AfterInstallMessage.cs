/*
 * Reports whether installation succeeded through a public field that is false unless set.
 */
namespace Frontend.Domain.Messages {
    public class AfterInstallMessage {
        public bool IsSuccess;
    }
}
