/*
 * Holds an email and license pair, both null until assigned.
 */
namespace Ixledor.ui {
    public class twopartWebMessage {
        public twopartWebMessage() {
            email = null;
            license = null;
        }

        public string email;
        public string license;
    }
}
