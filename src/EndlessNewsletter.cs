/*
 * Runs a newsletter signup panel. On Awake it hides the Result and Loading children, sets up the
 * close and submit buttons, and drops any typed character that is not allowed in the email field.
 * Submitting posts the email as form data without waiting for the reply and shows Loading. The
 * static completion handler does not call the UI callback directly. It adds the callback to
 * TimeManager_Updater.mainThreadCaller with either the server's reply text or "-1". The callback
 * then hides Loading, shows Result and turns the reply code into a message.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Net;
using System.Text;
using System.Collections.Specialized;

public class EndlessNewsletter : MonoBehaviour {

    private static Dictionary<string, int> data;

    void Awake() {
        Setup_Newsletter();
    }

    /*
     * Setup Newsletter Container
     * */
	private void Setup_Newsletter() {
        Transform Newsletter = transform;
        Newsletter.Find("Result").gameObject.SetActive(false);
        Newsletter.Find("Loading").gameObject.SetActive(false);

        // Closing only hides Result, because the submit callback has already turned Loading off.
        Newsletter.Find("Result").Find("CloseBtn").GetComponent<Button_UI>().ClickFunc = () => {
            Newsletter.Find("Result").gameObject.SetActive(false);
        };

        Newsletter.Find("SubmitBtn").GetComponent<Button_UI>().ClickFunc = () => {

            // Receives the server reply, or "-1" on cancel or error. For example, "0" shows the
            // invalid-email message. Any reply outside "-1", "0" and "1" is shown word for word
            // and CloseBtn is deactivated, and nothing in this class turns it back on.
            MyUtils.DelVoid_String delGetString = (result) => {
                Newsletter.Find("Loading").gameObject.SetActive(false);
                Newsletter.Find("Result").gameObject.SetActive(true);
                switch (result) {
                    case "-1":
                        Newsletter.Find("Result").Find("Label").GetComponent<UnityEngine.UI.Text>().text = "Error!"; 
                        break;
                    case "0":
                        Newsletter.Find("Result").Find("Label").GetComponent<UnityEngine.UI.Text>().text = "Email is not valid!";
                        break;
                    case "1":
                        Newsletter.Find("Result").Find("Label").GetComponent<UnityEngine.UI.Text>().text = "That email address has already been added to the mailing list.";
                        break;
                    default:
                        Newsletter.Find("Result").Find("Label").GetComponent<UnityEngine.UI.Text>().text = result;
                        Newsletter.Find("Result").Find("CloseBtn").gameObject.SetActive(false);
                        break;
                }
            };

            // Reads the input field's full text, not only the displayed characters.
            Newsletter_Submit(Newsletter.Find("TxtEmail").GetComponent<UnityEngine.UI.InputField>().text, delGetString);
            // Loading is switched on after the request has started, and the callback switches it
            // off again when the reply arrives.
            Newsletter.Find("Loading").gameObject.SetActive(true);
        };


        UnityEngine.UI.InputField input = Newsletter.Find("TxtEmail").GetComponent<UnityEngine.UI.InputField>();
        // Unity inserts whatever character this returns, so returning '\0' keeps the typed
        // character out of the field.
        input.onValidateInput += delegate(string input2, int charIndex, char addedChar){
            return MyValidateEmail(addedChar); 
        };
    
    }

    /// <summary>
    /// Lets ASCII letters, digits, underscore, hyphen, '@' and '.' through. For example, 'a' comes
    /// back unchanged, while ' ' or '+' gives '\0'.
    /// </summary>
    private char MyValidateEmail(char charToValidate){
        string allowedCharacters = "abcdefghijklmnopqrstuvxywzABCDEFGHIJKLMNOPQRSTUVXYWZ0123456789_-@.";
        if (allowedCharacters.IndexOf(charToValidate) == -1) {
            return '\0';
        }
        return charToValidate;
    }

    private void Newsletter_Submit(string email, MyUtils.DelVoid_String delGetString) {

        Debug.Log("Newsletter_Submit: " + email);

        using (WebClient client = new WebClient()) {
            try {

                // The form-urlencoded content type matches the name/value pairs that
                // UploadValuesAsync sends.
                client.Headers.Add("Content-Type", "application/x-www-form-urlencoded");
                NameValueCollection postData = new NameValueCollection(){
                    {"email", email},
                }; 
                // The delegate passed as the user token below comes back as e.UserState in the
                // completion handler.
                client.UploadValuesCompleted += new UploadValuesCompletedEventHandler(ContactServerAsync_Completed);
                client.UploadValuesAsync(new Uri("http://www.newsletter.example/newsletter_emailGame.php"), "POST", postData, delGetString);

            } catch(WebException ex){
                // Only exceptions thrown while starting the request land here. Failures after that
                // arrive through e.Error in the completion handler.
                Debug.Log(ex.Message + "; Newsletter_Submit(" + email + ")");
            }
        }
    }

    public static void ContactServerAsync_Completed(System.Object sender, UploadValuesCompletedEventArgs e) {

        // UserState holds the callback given to UploadValuesAsync in Newsletter_Submit.
        MyUtils.DelVoid_String delGetString = (MyUtils.DelVoid_String) e.UserState;

        // A cancelled request and a failed one both send "-1", so the panel shows "Error!" in
        // either case.
        if (e.Cancelled) {
            TimeManager_Updater.mainThreadCaller += () => {
                delGetString("-1");
            };

        } else if(e.Error != null) {
            TimeManager_Updater.mainThreadCaller += () => {
                delGetString("-1");
            };
        
        } else {
            TimeManager_Updater.mainThreadCaller += () => {
                // The reply bytes are decoded as ASCII, so any byte outside ASCII turns into '?'.
                delGetString(System.Text.Encoding.ASCII.GetString(e.Result));
            };
        }
    }

    

}
