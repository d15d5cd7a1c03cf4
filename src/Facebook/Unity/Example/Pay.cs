/*
 * Example menu for Facebook canvas payments: each GUI pass draws a text field bound to payProduct
 * and a button that calls FB.Canvas.Pay for that product with quantity 1, passing the result to
 * HandleResult.
 */
using Facebook.MiniJSON;

namespace Facebook.Unity.Example
{
    using UnityEngine;

    internal class Pay : MenuBase
    {
        private string payProduct = string.Empty;

        protected override void GetGui()
        {
            // Passing the field by ref stores the user's edits across GUI passes.
            this.LabelAndTextField(
            "Product: ",
            ref this.payProduct);

            if (this.Button("Call Pay"))
            {
                this.CallFBPay();
            }
            GUILayout.Space(10);
        }

        private void CallFBPay()
        {
            FB.Canvas.Pay(
                product: this.payProduct,
                quantity: 1,
                callback: this.HandleResult);
        }
    }
}
