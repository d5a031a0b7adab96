/*
 * Shows the caller's contacts in a read-only list and reports the user's choice back to the parent
 * CreateMessagePage through its InviteProcessCompleted callback, true for Invite and false for
 * Close.
 */
using System;
using System.Collections.Generic;
using Evbelio.Mobile.SQLite;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Evbelio.Mobile
{

    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CreateMessageInviter : ContentPage
    {
        List<EvbelioContacts> InviteContactList;
        CreateMessagePage ParentPage;
        public CreateMessageInviter(List<EvbelioContacts> evbelioContacts, CreateMessagePage parentPage)
        {
            InitializeComponent();
            ParentPage = parentPage;
            InviteContactList = evbelioContacts;

            // Rows can't be selected, so the list only displays contacts.
            InvitePhoneNumberList.SelectionMode = ListViewSelectionMode.None;
            InvitePhoneNumberList.HasUnevenRows = true;

            LoadContacts();
            btnClose.Clicked += BtnClose_Clicked;
            btnInvite.Clicked += BtnInvite_Clicked;
        }

        private void BtnInvite_Clicked(object sender, EventArgs e)
        {
            // The null-conditional call does nothing if the parent has no handler set; this page
            // doesn't navigate away itself.
            ParentPage.InviteProcessCompleted?.Invoke(true);
        }

        private void BtnClose_Clicked(object sender, EventArgs e)
        {
            ParentPage.InviteProcessCompleted?.Invoke(false);
        }

        private void LoadContacts()
        {
            // A plain List raises no change notifications, so later edits to it won't refresh the
            // view.
            InvitePhoneNumberList.ItemsSource = InviteContactList;
        }
    }
}
