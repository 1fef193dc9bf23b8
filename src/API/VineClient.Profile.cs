/*
 * Handles the signed-in user's profile: updating profile fields, the edition and the explicit flag
 * over HTTP, and choosing a new avatar from the camera or a file picker. Each server call needs an
 * authenticated user, targets a path built from the current user's id, reads the reply as a
 * BaseResponse and throws its error text when success is false. Both image methods upload the
 * chosen stream with PostUploadAvatar, then pass the returned path to UpdateUserProfile as
 * avatarUrl, which refreshes the local user.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;
using Calsania.WinRT.API.Models;
using Newtonsoft.Json;
using Windows.Foundation;
using Windows.Media.Capture;
using Windows.Storage.Pickers;

namespace Calsania.WinRT.API {
    public partial class VineClient {
        async public Task UpdateUserProfile(String username = null, String email = null, String description = null, String location = null, String phoneNumber = null, String avatarUrl = null, String facebookId = null, String facebookOauthToken = null, String twitterId = null, String twitterOauthToken = null, String twitterOauthSecret = null, bool? @private = null) {
            if (!IsAuthenticated) throw new Exception("Unauthenticated user.");

            var path = USERS_PATH + CurrentVineUser.userId;
            var parameters = new Dictionary<string, string>();
            if (username != null) parameters.Add("username", username);
            if (email != null) parameters.Add("email", email);
            if (description != null) parameters.Add("description", description);
            if (phoneNumber != null) parameters.Add("phoneNumber", phoneNumber);
            if (avatarUrl != null) parameters.Add("avatarUrl", avatarUrl);
            if (location != null) parameters.Add("location", location);
            // The nullable bool maps true to "1" and false to "0"; null leaves the privacy setting
            // out of the request.
            if (@private != null) parameters.Add("private", @private.Value ? "1" : "0");
            if (facebookId != null) parameters.Add("facebookId", facebookId);
            if (facebookOauthToken != null) parameters.Add("facebookOauthToken", facebookOauthToken);
            if (twitterId != null) parameters.Add("twitterId", twitterId);
            if (twitterOauthSecret != null) parameters.Add("twitterOauthSecret", twitterOauthSecret);
            if (twitterOauthToken != null) parameters.Add("twitterOauthToken", twitterOauthToken);
            // The check runs after every optional field has been considered, so a call with all
            // arguments null throws before any request is sent.
            if (parameters.Count == 0) throw new Exception("No parameters passed to update profile.");

            using (var client = CreateHttpClient()) {
                var response = await client.PutAsync(path, new FormUrlEncodedContent(parameters));
                var content = await response.Content.ReadAsStringAsync();

                // The HTTP status code is not checked; failure is detected only through the
                // success field of the parsed body.
                var result = await JsonConvert.DeserializeObjectAsync<BaseResponse>(content);
                if (!result.success) throw new Exception(result.error);

                // Only avatar, Facebook id or Twitter id changes refresh the local user; other
                // updated fields leave the local copy as it was.
                if (avatarUrl != null || facebookId != null || twitterId != null) {
                    UpdateCurrentLocalUser();
                }
            }
        }

        async public Task UpdateEdition(String editionId) {
        	
        	if (!IsAuthenticated) throw new Exception("Unauthenticated user.");
	        
	        var path = USERS_PATH + CurrentVineUser.userId + "/edition";
	        
	        var parameters = new Dictionary<string, string>();
	        parameters.Add("edition", editionId);
	        
	        using (var client = CreateHttpClient()) {
	            var response = await client.PutAsync(path, new FormUrlEncodedContent(parameters));
	            var content = await response.Content.ReadAsStringAsync();
	
	            var result = await JsonConvert.DeserializeObjectAsync<BaseResponse>(content);
	            if (!result.success) throw new Exception(result.error);
	
	        	// The local edition changes only after the server reports success, and
	        	// UpdateCurrentLocalUser then refreshes the local user.
	        	CurrentVineUser.edition = editionId;
	        	UpdateCurrentLocalUser();
	        }
        }
        
        async public Task ExplicitToggle(bool isExplicit = false) {
            if (!IsAuthenticated) throw new Exception("Unauthenticated user.");

			// USERS_EXPLICIT_PATH is a format string that takes the user id as its first argument.
			var path = String.Format(USERS_EXPLICIT_PATH, CurrentVineUser.userId);
			
            using (var client = CreateHttpClient()) {
                HttpResponseMessage response = null;
                // true sends a POST with no body and false sends a DELETE to the same path, so the
                // default argument clears the explicit flag.
                if(isExplicit){
                    response = await client.PostAsync(path, null);
                }else{
                    response = await client.DeleteAsync(path);
                }
                var content = await response.Content.ReadAsStringAsync();

                var result = await JsonConvert.DeserializeObjectAsync<BaseResponse>(content);
                if (!result.success) throw new Exception(result.error);
            }
        }

        async public Task<string> SelectImageFromCamera() {
            var picker = new CameraCaptureUI();
            picker.PhotoSettings.Format = CameraCaptureUIPhotoFormat.Jpeg;
            // The crop is set to a square aspect ratio.
            picker.PhotoSettings.CroppedAspectRatio = new Size(200, 200);

            var pickerFile = await picker.CaptureFileAsync(CameraCaptureUIMode.Photo);

            // A cancelled capture gives a null file, and the method returns an empty string
            // without uploading or updating anything.
            if (pickerFile != null) {
                using (var stream = await pickerFile.OpenStreamForReadAsync()) {
                    // The upload and the profile update both run inside the using block, so the
                    // stream stays open until both have finished.
                    var path = await PostUploadAvatar(stream);
                    await UpdateUserProfile(avatarUrl: path);

                    return path;
                }
            } else {
                return "";
            }
        }

        async public Task<string> SelectImageFromPicker() {
            var picker = new FileOpenPicker();
            picker.FileTypeFilter.Add(".jpg");
            picker.FileTypeFilter.Add(".jpeg");
            picker.FileTypeFilter.Add(".png");
            picker.ViewMode = PickerViewMode.Thumbnail;
            picker.SuggestedStartLocation = PickerLocationId.PicturesLibrary;
            // The settings identifier keeps this picker's remembered state separate from other
            // file pickers in the app.
            picker.SettingsIdentifier = "avatar";
            picker.CommitButtonText = "Choose";

            var pickerFile = await picker.PickSingleFileAsync();

            // As with the camera, a cancelled pick returns an empty string and leaves the profile
            // unchanged.
            if (pickerFile != null) {
                using (var stream = await pickerFile.OpenStreamForReadAsync()) {
                    var path = await PostUploadAvatar(stream);
                    await UpdateUserProfile(avatarUrl: path);

                    return path;
                }
            } else {
                return "";
            }
        }

    }
}
