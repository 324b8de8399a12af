/*
 * The English phrases of the data-policy dialogs. {0}, {1} are filled by the dialogs (company and
 * product names); <link="..."> ids are the ones TextClickHandler dispatches.
 */
namespace BrataRen.Framework.Services.DataPolicy.Localization
{
    /// <summary>
    /// Fills phraseMap from the Translator base with one English phrase per key; each key has the
    /// form &lt;Dialog&gt;_&lt;Element&gt;, the prefix grouping the phrases of one dialog.
    /// </summary>
    public class EnglishTranslator : Translator
    {
        /// <summary>
        /// SupportedLanguagePrototype.CreateTranslator builds a new instance on each call and also
        /// returns one for any language without its own entry, so this table is what the player
        /// sees whenever no other translation matches.
        /// </summary>
        public EnglishTranslator()
        {
            phraseMap["Notice_Title"] = "Terms of Service";
            // Takes one argument, {0}; the link ids tosLink and privacyPolicyLink sit inside the
            // markup, so a translation must keep the <link=...> tags and their ids unchanged.
            phraseMap["Notice_BodyForNewPlayers"] = "Welcome! By playing this game you agree to the <link=\"tosLink\">Terms of Service</link> of {0}. Read how we use your data in our <link=\"privacyPolicyLink\">Privacy Policy</link>.";
            // Takes two arguments, {0} once and {1} twice; if it is filled with string.Format,
            // both values must be passed, since a missing index throws FormatException.
            phraseMap["Notice_BodyForExistingPlayers"] = "{0} is now published by {1}. By playing on you agree to the <link=\"tosLink\">Terms of Service</link> of {1}. Read how we use your data in our <link=\"privacyPolicyLink\">Privacy Policy</link>.";
            phraseMap["Notice_Accept"] = "Accept";

            phraseMap["Consent_Title"] = "Your data, your choice";
            // Uses only {0} and carries the privacy link alone, without tosLink.
            phraseMap["Consent_Body"] = "{0} and its advertising partners use your device's advertising identifier to show you ads that fit your interests. You can change this at any time in the privacy settings. Read more in our <link=\"privacyPolicyLink\">Privacy Policy</link>.";
            phraseMap["Consent_Accept"] = "Allow";
            phraseMap["Consent_Deny"] = "Deny";
            phraseMap["Consent_Ok"] = "OK";
            // The On/Off pair reads as a status, unlike the Allow and Deny action labels above.
            phraseMap["Consent_On"] = "Personalised ads: on";
            phraseMap["Consent_Off"] = "Personalised ads: off";

            phraseMap["PrivacySettings_TermsOfService"] = "Terms of Service";
            phraseMap["PrivacySettings_PrivacySettings"] = "Privacy Policy";
            phraseMap["PrivacySettings_ChangeConsentStatus"] = "Change consent";
            phraseMap["PrivacySettings_DeleteMyData"] = "Delete my data";
            phraseMap["PrivacySettings_ShowMyData"] = "Show my data";

            phraseMap["ShowMyData_Title"] = "Show my data";
            phraseMap["ShowMyData_Body"] = "Enter your e-mail address. We will send you a code to confirm it, then the data we keep about you.";
            phraseMap["ShowMyData_EmailTitle"] = "E-mail";
            phraseMap["ShowMyData_EnterCode"] = "I have a code";
            phraseMap["ShowMyData_Submit"] = "Submit";
            // The EmailMessage phrase here and CodeMessage below are prompts for an invalid or
            // empty field, not headings.
            phraseMap["ShowMyData_EmailMessage"] = "Please enter a valid e-mail address.";

            phraseMap["Confirmation_Title"] = "Confirm your e-mail";
            phraseMap["Confirmation_Body"] = "We have sent a code to your e-mail address. Enter it below.";
            phraseMap["Confirmation_Code"] = "Code";
            phraseMap["Confirmation_RequestNewCode"] = "Request a new code";
            phraseMap["Confirmation_Submit"] = "Submit";
            phraseMap["Confirmation_CodeMessage"] = "Please enter the code.";

            phraseMap["Success_Title"] = "Done";
            phraseMap["Success_Body"] = "Your e-mail is confirmed. Your data is on its way to your inbox.";
            phraseMap["Success_Ok"] = "OK";

            // Deleting takes two confirmation dialogs, DeleteMyData and DeleteMyDataConfirmation,
            // each with its own body, question and Yes/Cancel pair; only the second warns that the
            // game closes.
            phraseMap["DeleteMyData_Title"] = "Delete my data";
            phraseMap["DeleteMyData_Body"] = "We will delete all data we keep about you, and your progress in this game.";
            phraseMap["DeleteMyData_ConfirmationBody"] = "Do you want to go on?";
            phraseMap["DeleteMyData_Yes"] = "Yes";
            phraseMap["DeleteMyData_Cancel"] = "Cancel";

            phraseMap["DeleteMyDataConfirmation_Title"] = "Are you sure?";
            phraseMap["DeleteMyDataConfirmation_Body"] = "Your data and your progress will be lost for good. The game will close afterwards.";
            phraseMap["DeleteMyDataConfirmation_ConfirmationBody"] = "Delete everything now?";
            phraseMap["DeleteMyDataConfirmation_Yes"] = "Delete";
            phraseMap["DeleteMyDataConfirmation_Cancel"] = "Cancel";

            phraseMap["DeletedData_Title"] = "Data deleted";
            phraseMap["DeletedData_Body"] = "Your data has been deleted. The game will now close.";
            phraseMap["DeletedData_Ok"] = "OK";

            // Error covers a failed request in general; Connection_Error is the separate text for
            // no network, matching the CONNECTION_ERROR dialog option.
            phraseMap["Error_Title"] = "Something went wrong";
            phraseMap["Error_Body"] = "Your request could not be completed. Please try again later.";
            phraseMap["Error_Ok"] = "OK";

            phraseMap["Connection_Error_Title"] = "No connection";
            phraseMap["Connection_Error_Body"] = "Please connect to the internet and try again.";
            phraseMap["Connection_Error_Ok"] = "OK";
        }
    }
}
