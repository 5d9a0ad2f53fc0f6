/*
 * Passes each forwarded envelope, as a Payload, to the binding stored by SetTarget; the query,
 * enable and limit methods do nothing.
 */
using b;
using B;
using Client;

namespace Client {
    public class ValueRelay : RelayBase {

        private Binding<Payload> target;

        /// <summary>
        /// Empty constructor for ValueRelay class.
        /// </summary>
        public ValueRelay() {
        }

        public void HandleQuery(Query query) { }

        public void SetEnabled(bool enabled) { }

        public void SetLimit(int limit) { }

        public void SetTarget(Binding<Payload> target) {
            this.target = target;
        }

        public void Forward(Envelope envelope) {
            // Needs SetTarget called beforehand, since target starts out null.
            this.target.A((Payload)envelope);
        }
    }
}
