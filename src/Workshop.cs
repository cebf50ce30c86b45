/*
 * Bridges local scenario packs and the Steam Workshop: it reads, hashes and loads files under
 * GameHandler.SCENARIOS_LOC, mirrors installed Workshop items into that folder, and publishes a
 * local pack as a new Workshop item. LoadAll has to run first, because it creates the Steam
 * callback and call-result objects that the upload, subscribe and install paths later arm with
 * Set. An upload is a chain: Try_Upload_Workshop_Pack stores the folder and two delegates in
 * static fields, OnCreateItemResult builds and submits the update, and OnSubmitItemUpdateResult
 * calls success or failure. Installed items reach Workshop_Downloaded_Check, which copies each
 * into a folder named by its scenario info and deletes underscore-prefixed folders that this pass
 * did not refresh.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using Steamworks;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static class Workshop
{
    // Steam app id of the game
    private const uint AppId = 0;

    /// <summary>
    /// Returns the text "-1" instead of throwing when the read fails for any reason, so callers get
    /// a string either way and only the log shows the failure.
    /// </summary>
    public static string ReadFile(string file){
        string txt = "-1";
        try {
            txt = File.ReadAllText(file);
        }
        catch {
            Debug.Log("Could not read file: "+file);
        }
        return txt;
    }
    /// <summary>
    /// A missing file is not an error here: ReadFile gives "-1", so the result is the hash of that
    /// text.
    /// </summary>
    public static string GetMD5_File(string file) {
        return GetMD5(ReadFile(file));
    }
    public static string GetMD5(string save) {
        string md5 = "-1";
        using(MD5 md5Hash = MD5.Create()) {
            // The text is encoded as ASCII, hashed, and the 16 bytes are formatted by BitConverter
            // as "AB-CD-..." pairs; removing the hyphens and lowercasing gives 32 hex characters
            // such as "abcd...".
            md5 = BitConverter.ToString(md5Hash.ComputeHash(Encoding.ASCII.GetBytes(save))).Replace("-", string.Empty).ToLower();
        }
        return md5;
    }
    /// <summary>
    /// The path is appended to SCENARIOS_LOC by plain concatenation, so it must be relative to that
    /// folder.
    /// </summary>
    public static Texture2D LoadTexture(string path) {
        //https://answers.unity.com/questions/1094325/how-to-load-png-into-new-texture2d.html
        byte[] fileData = File.ReadAllBytes(GameHandler.SCENARIOS_LOC+path);
        // The 2x2 size is only a placeholder, because LoadImage replaces the dimensions with those
        // of the decoded image.
        Texture2D texture = new Texture2D(2, 2);
        texture.LoadImage(fileData); //..this will auto-resize the texture dimensions.

        FixTransparency(texture);

        return texture;
    }

    /// <summary>
    /// Gives every fully transparent pixel the colour of a visible neighbour, or black if it has
    /// none, while leaving its alpha at 0. Sampling that blends a transparent texel with an opaque
    /// one then picks up a matching colour instead of whatever colour the transparent pixel stored.
    /// </summary>
    public static void FixTransparency(Texture2D texture){
        //https://forum.unity.com/threads/paint-transparent-pixels-from-sprite-carta-texture.590086/

        Color32[] pixels = texture.GetPixels32();
        int width = texture.width;
        int height = texture.height;

        for (int row = 0; row < height; row++)
        {
            for (int col = 0; col < width; col++)
            {
                // Pixels are stored row by row. With width 4, row 1 col 2 is index 6: the left
                // neighbour is 5, the right is 7, the one above is 2 and the one below is 10.
                int index = (row * width) + col;
                Color32 pixel = pixels[index];
                if(pixel.a == 0)
                {
                    pixel.r = 0;
                    pixel.g = 0;
                    pixel.b = 0;

                    // Neighbours are tried in the order left, right, above, below, and the first
                    // one with nonzero alpha wins. Earlier pixels that were already rewritten
                    // still have alpha 0, so TryAdjacent skips them and the scan order cannot leak
                    // copied colours.
                    bool found = false;

                    // The col and row bounds checks keep the index from wrapping to the other edge
                    // of the row or going outside the array.
                    if(!found && col > 0)
                        found = TryAdjacent(ref pixel, pixels[index-1]);
                    
                    if(!found && col < width - 1)
                        found = TryAdjacent(ref pixel, pixels[index+1]);
                    
                    if(!found && row > 0)
                        found = TryAdjacent(ref pixel, pixels[index - width]);
                    
                    if(!found && row < height -1)
                        found = TryAdjacent(ref pixel, pixels[index+width]);


                    pixels[index] = pixel;
                }
            }
        }
        // Apply uploads the changed pixel array to the GPU. Without it, SetPixels32 changes only
        // the CPU-side copy.
        texture.SetPixels32(pixels);
        texture.Apply();
    }

    /// <summary>
    /// Copies only RGB into the pixel passed by ref, so alpha stays 0. Returns false for a
    /// transparent neighbour so the caller moves on to the next one.
    /// </summary>
    private static bool TryAdjacent(ref Color32 pixel, Color32 adjacent){
        if(adjacent.a == 0)
            return false;
        
        pixel.r = adjacent.r;
        pixel.g = adjacent.g;
        pixel.b = adjacent.b;
        return true;
    }

	/// <summary>
	/// Lists only pack folders whose names do not start with '_'. Underscore folders are the
	/// Workshop copies that Workshop_Downloaded_Check manages and that the upload step creates.
	/// </summary>
	public static List<string> GetUserPacks(){
        string dir = GameHandler.SCENARIOS_LOC;
        DirectoryInfo d = new DirectoryInfo(dir);
        DirectoryInfo[] info = d.GetDirectories();
        List<string> ReturnList = new List<string>();

        for(int i=0; i<info.Length; i++){
            if(info[i].Name[0] != '_'){
                ReturnList.Add(info[i].Name);
            }
        }

        return ReturnList;
    }

    /// <summary>
    /// Each call builds new Callback and CallResult objects and replaces the previous ones in the
    /// static fields. Workshop_Downloaded_Check calls back with false, so the workshop scan is not
    /// repeated.
    /// </summary>
    public static void LoadAll(bool checkWorkshop = true) {

        if(!Directory.Exists(GameHandler.SCENARIOS_LOC)){
            Directory.CreateDirectory(GameHandler.SCENARIOS_LOC);
        }

        string dir = GameHandler.SCENARIOS_LOC;

        ClearDuplicates();

        //Init pipes for later
        m_ItemInstalled = Callback<ItemInstalled_t>.Create(OnItemInstalled);
        // Each CallResult here receives the result of one async Steam call once another method
        // passes the call handle to Set. A Set call made before this point would hit a null field.
        OnSteamUGCQueryCompletedCallResult = CallResult<SteamUGCQueryCompleted_t>.Create(OnSteamUGCQueryCompleted);
        OnSteamUGCRequestUGCDetailsResultCallResult = CallResult<SteamUGCRequestUGCDetailsResult_t>.Create(OnSteamUGCRequestUGCDetailsResult);
        OnCreateItemResultCallResult = CallResult<CreateItemResult_t>.Create(OnCreateItemResult);
        OnSubmitItemUpdateResultCallResult = CallResult<SubmitItemUpdateResult_t>.Create(OnSubmitItemUpdateResult);
        OnRemoteStorageSubscribePublishedFileResultCallResult = CallResult<RemoteStorageSubscribePublishedFileResult_t>.Create(OnRemoteStorageSubscribePublishedFileResult);
        OnRemoteStorageUnsubscribePublishedFileResultCallResult = CallResult<RemoteStorageUnsubscribePublishedFileResult_t>.Create(OnRemoteStorageUnsubscribePublishedFileResult);

        if(checkWorkshop){
            Workshop_Downloaded_Check();
        }

        MainMenu.RefreshWorkshop();
        return;
    }

    private static void ClearDuplicates(){
    }

    public static string GetDescription(string folder){
        string desc = "Custom Scenario";

        return desc;
    }

    /// <summary>
    /// These handles are shared across calls. m_PublishedFileId is overwritten by the create,
    /// subscribe and unsubscribe results, so it holds whichever of them arrived last.
    /// </summary>
    private static Steamworks.UGCQueryHandle_t m_UGCQueryHandle;
	private static Steamworks.PublishedFileId_t m_PublishedFileId;
	private static Steamworks.UGCUpdateHandle_t m_UGCUpdateHandle;

	private static Callback<Steamworks.ItemInstalled_t> m_ItemInstalled;

    /// <summary>
    /// Syncs every installed subscribed item into SCENARIOS_LOC, then deletes each
    /// underscore-prefixed folder that was not copied to in this pass. Folders without a leading
    /// '_' are never touched here.
    /// </summary>
    private static void Workshop_Downloaded_Check(){
        int amount = (int)SteamUGC.GetNumSubscribedItems();
        PublishedFileId_t[] PublishedFileID = new PublishedFileId_t[amount];
        SteamUGC.GetSubscribedItems(PublishedFileID, (uint)PublishedFileID.Length);

        List<string> folderIgnore = new List<string>();
        foreach (PublishedFileId_t thePublishedFileID in PublishedFileID){
            ulong sizeOnDisk;
            string folder;
            uint timeStamp;
            // GetItemInstallInfo returns false for items that are not installed yet, and those are
            // skipped. 1024 is the buffer size allowed for the folder path.
            bool continueIfTrue = SteamUGC.GetItemInstallInfo(thePublishedFileID, out sizeOnDisk, out folder, 1024, out timeStamp);
            if(continueIfTrue){
                // The first entry of the item's scenario info names the local destination folder,
                // and CopyDirectory checks that name before it writes anything.
                string[] scenarioInfo = Scenario_Info.GetScenarioInfo(Scenario_Info.GetFullScenarioInfoPath(folder));
                bool didCopy = CopyDirectory(folder, scenarioInfo[0]);
                if(didCopy){
                    folderIgnore.Add(scenarioInfo[0]);
                }
            }
        }
        string dir = GameHandler.SCENARIOS_LOC;
        DirectoryInfo d = new DirectoryInfo(dir);
        DirectoryInfo[] info = d.GetDirectories();

        for(int i=0; i<info.Length; i++){
            // A folder survives only if it was copied to above. An underscore folder of an
            // unsubscribed or not-yet-installed item is removed together with its contents.
            if(folderIgnore.IndexOf(info[i].Name) == -1 && info[i].Name[0] == '_'){
                info[i].Delete(true);
            }
        }

        LoadAll(false);
    }

    public static void Upload_Test(){
        Debug.Log("######## UPLOAD TEST");
        // Targets one fixed published item and replaces only its preview image. The submit result
        // goes to the same handler that normal uploads use.
        m_UGCUpdateHandle = SteamUGC.StartItemUpdate((AppId_t)AppId, new PublishedFileId_t(674106392));
            SteamUGC.SetItemPreview(m_UGCUpdateHandle, GameHandler.SCENARIOS_LOC+"GamepadMakerIcon.jpg");
            SteamAPICall_t hSteamAPICall = SteamUGC.SubmitItemUpdate(m_UGCUpdateHandle, "Updating Thumbnail");
			OnSubmitItemUpdateResultCallResult.Set(hSteamAPICall);
        
    }

    private static void Download_Test(){
        // The array has room for one entry, so only the first subscribed item is inspected.
        PublishedFileId_t[] PublishedFileID = new PublishedFileId_t[1];
        uint num = SteamUGC.GetSubscribedItems(PublishedFileID, (uint)PublishedFileID.Length);
        m_PublishedFileId = PublishedFileID[0];

        Debug.Log("SteamUGC.GetSubscribedItems(" + PublishedFileID + ", (uint)PublishedFileID.Length) : " + num + " -- " + PublishedFileID[0]);

        ulong SizeOnDisk;
        string Folder;
        uint TimeStamp;
        bool bIsInstalled = SteamUGC.GetItemInstallInfo(m_PublishedFileId, out SizeOnDisk, out Folder, 1024, out TimeStamp);
        Debug.Log("GetItemInstallInfo(m_PublishedFileId, out SizeOnDisk, out Folder, 1024) : " + bIsInstalled + " -- " + SizeOnDisk + " -- " + Folder + " -- " + TimeStamp);

        // DownloadItem is requested only when nothing is installed. When the download finishes,
        // OnItemInstalled syncs the files.
        if(!bIsInstalled){
            SteamUGC.DownloadItem(m_PublishedFileId, true);
        }
    }

    public static void OnSteamUGCQueryCompleted (SteamUGCQueryCompleted_t pCallback, bool bIOFailure)
	{
		Debug.Log("[" + 3401 + " - SteamUGCQueryCompleted_t] - " + pCallback.m_handle + " -- " + pCallback.m_eResult + " -- " + pCallback.m_unNumResultsReturned + " -- " + pCallback.m_unTotalMatchingResults + " -- " + pCallback.m_bCachedData);
	}

    public static void OnSteamUGCRequestUGCDetailsResult (SteamUGCRequestUGCDetailsResult_t pCallback, bool bIOFailure)
	{
		Debug.Log("[" + 3402 + " - SteamUGCRequestUGCDetailsResult_t] - " + pCallback.m_details + " -- " + pCallback.m_bCachedData);
		Debug.Log(pCallback.m_details.m_nPublishedFileId + " -- " + pCallback.m_details.m_eResult + " -- " + pCallback.m_details.m_eFileType + " -- " + pCallback.m_details.m_nCreatorAppID + " -- " + pCallback.m_details.m_nConsumerAppID + " -- " + pCallback.m_details.m_rgchTitle + " -- " + pCallback.m_details.m_rgchDescription + " -- " + pCallback.m_details.m_ulSteamIDOwner + " -- " + pCallback.m_details.m_rtimeCreated + " -- " + pCallback.m_details.m_rtimeUpdated + " -- " + pCallback.m_details.m_rtimeAddedToUserList + " -- " + pCallback.m_details.m_eVisibility + " -- " + pCallback.m_details.m_bBanned + " -- " + pCallback.m_details.m_bAcceptedForUse + " -- " + pCallback.m_details.m_bTagsTruncated + " -- " + pCallback.m_details.m_rgchTags + " -- " + pCallback.m_details.m_hFile + " -- " + pCallback.m_details.m_hPreviewFile + " -- " + pCallback.m_details.m_pchFileName + " -- " + pCallback.m_details.m_nFileSize + " -- " + pCallback.m_details.m_nPreviewFileSize + " -- " + pCallback.m_details.m_rgchURL + " -- " + pCallback.m_details.m_unVotesUp + " -- " + pCallback.m_details.m_unVotesDown + " -- " + pCallback.m_details.m_flScore + " -- " + pCallback.m_details.m_unNumChildren);
	}

    public static void OnCreateItemResult (CreateItemResult_t pCallback, bool bIOFailure)
	{
		Debug.Log("[" + 3403 + " - CreateItemResult_t] - " + pCallback.m_eResult + " -- " + pCallback.m_nPublishedFileId + " -- " + pCallback.m_bUserNeedsToAcceptWorkshopLegalAgreement);
		m_PublishedFileId = pCallback.m_nPublishedFileId;

        // A pending legal agreement or one of three specific errors ends the upload with the
        // failure delegate. Any other result, OK included, goes on to build and submit the update.
        if(pCallback.m_bUserNeedsToAcceptWorkshopLegalAgreement == true)
        {
            TryUploadFailure();
        }
        else
        {
            switch (pCallback.m_eResult)
            {
                case EResult.k_EResultInsufficientPrivilege:
                    TryUploadFailure();
                    break;

                case EResult.k_EResultTimeout:
                    TryUploadFailure();
                    break;

                case EResult.k_EResultNotLoggedOn:
                    TryUploadFailure();
                    break;

                default:
                    m_UGCUpdateHandle = SteamUGC.StartItemUpdate((AppId_t)AppId, m_PublishedFileId);
                    
                    //Create TEMP folder for upload (has to be unique)
                    System.IO.Directory.CreateDirectory(GameHandler.SCENARIOS_LOC + "_" + m_PublishedFileId);
                    // workshopPackUploadId keeps the new id for the info file name below.
                    // m_PublishedFileId can later be overwritten by subscribe callbacks.
                    workshopPackUploadId = m_PublishedFileId;

                    //Copy all, except the preview picture
                    DirectoryInfo dirNew = new DirectoryInfo(GameHandler.SCENARIOS_LOC + workshopPackFolder);
                    FileInfo[] packFiles = dirNew.GetFiles();
                    // Only the top-level files of the pack are copied, and subdirectories are left
                    // out. preview.jpg is excluded because it is sent separately as the preview,
                    // and .meta files are excluded as well.
                    foreach (FileInfo fileA in packFiles)
                    {
                        if(fileA.Name != "preview.jpg" &&
                            fileA.Extension != ".meta"){
                            fileA.CopyTo(GameHandler.SCENARIOS_LOC + "_" + m_PublishedFileId + "/" + fileA.Name , true);
                        }
                    }

                    //Set up nfo.yml
                    Scenario_Info.SaveAs("_" + workshopPackUploadId);

                    // The title and description are read from the source pack folder, using
                    // entries 1 and 3 of its scenario info.
                    string[] currInfo = Scenario_Info.GetScenarioInfo(Scenario_Info.GetFullScenarioInfo(workshopPackFolder));

                    SteamUGC.SetItemTitle(m_UGCUpdateHandle, currInfo[1]);
                    SteamUGC.SetItemDescription(m_UGCUpdateHandle, currInfo[3]);
                    SteamUGC.SetItemVisibility(m_UGCUpdateHandle, ERemoteStoragePublishedFileVisibility.k_ERemoteStoragePublishedFileVisibilityPublic);

                    string[] tags = new string[] {"Scenarios"};
                    SteamUGC.SetItemTags(m_UGCUpdateHandle, tags);

                    SteamUGC.SetItemContent(m_UGCUpdateHandle, GameHandler.SCENARIOS_LOC + "_" + m_PublishedFileId);


                    FileInfo previewCheck = new FileInfo(GameHandler.SCENARIOS_LOC + workshopPackFolder + "/preview.jpg");
                    // Without a preview.jpg in the pack, the shared defaultPreview.jpg in
                    // SCENARIOS_LOC is used instead.
                    if(!previewCheck.Exists){
                        SteamUGC.SetItemPreview(m_UGCUpdateHandle, GameHandler.SCENARIOS_LOC + "defaultPreview.jpg");
                    }
                    else{
                        SteamUGC.SetItemPreview(m_UGCUpdateHandle, GameHandler.SCENARIOS_LOC + workshopPackFolder + "/preview.jpg");
                    }


                    SteamAPICall_t hSteamAPICall = SteamUGC.SubmitItemUpdate(m_UGCUpdateHandle, "Upload");
                    OnSubmitItemUpdateResultCallResult.Set(hSteamAPICall);

                    // The uploader is also subscribed to the new item. Its result only logs and
                    // stores the id.
                    SteamAPICall_t hSteamAPICall2 = SteamUGC.SubscribeItem(m_PublishedFileId);
                    OnRemoteStorageSubscribePublishedFileResultCallResult.Set(hSteamAPICall2);
                    break;
            }
        }
	}

    /// <summary>
    /// Id of the item most recently created for upload. It is set in OnCreateItemResult and used to
    /// name the temporary "_" folder.
    /// </summary>
    public static Steamworks.PublishedFileId_t workshopPackUploadId;
	public static void OnSubmitItemUpdateResult (SubmitItemUpdateResult_t pCallback, bool bIOFailure)
	{
		Debug.Log("[" + 3404 + " - SubmitItemUpdateResult_t] - " + pCallback.m_eResult + " -- " + pCallback.m_bUserNeedsToAcceptWorkshopLegalAgreement);

        // The upload counts as a success only when there was no IO failure and Steam returned OK.
        // Every other outcome calls the failure delegate stored by Try_Upload_Workshop_Pack.
        if(!bIOFailure && pCallback.m_eResult == EResult.k_EResultOK){
            TryUploadSuccess();
        }
        else{
            TryUploadFailure();
        }
	}

    /// <summary>
    /// Fires for any item install and runs the full sync over all subscribed items, not just the
    /// item in the callback.
    /// </summary>
    public static void OnItemInstalled(ItemInstalled_t pCallback)
	{
		Debug.Log("[" + 3405 + " - ItemInstalled_t] - " + pCallback.m_unAppID + " -- " + pCallback.m_nPublishedFileId);

        ulong SizeOnDisk;
        string Folder;
        uint TimeStamp;
        bool bIsInstalled = SteamUGC.GetItemInstallInfo(pCallback.m_nPublishedFileId, out SizeOnDisk, out Folder, 1024, out TimeStamp);

        if(bIsInstalled){
            Workshop_Downloaded_Check();
        }
	}

    /// <summary>
    /// Held in static fields so each registration stays referenced. Set can arm them only after
    /// LoadAll has created them.
    /// </summary>
    static CallResult<SteamUGCQueryCompleted_t> OnSteamUGCQueryCompletedCallResult;
	static CallResult<SteamUGCRequestUGCDetailsResult_t> OnSteamUGCRequestUGCDetailsResultCallResult;
	static CallResult<CreateItemResult_t> OnCreateItemResultCallResult;
	static CallResult<SubmitItemUpdateResult_t> OnSubmitItemUpdateResultCallResult;

	static CallResult<RemoteStorageSubscribePublishedFileResult_t> OnRemoteStorageSubscribePublishedFileResultCallResult;
	static CallResult<RemoteStorageUnsubscribePublishedFileResult_t> OnRemoteStorageUnsubscribePublishedFileResultCallResult;

	public static void OnRemoteStorageSubscribePublishedFileResult (RemoteStorageSubscribePublishedFileResult_t pCallback, bool bIOFailure)
	{
		Debug.Log("[" + 1313 + " - RemoteStorageSubscribePublishedFileResult] - " + pCallback.m_eResult + " -- " + pCallback.m_nPublishedFileId);
		m_PublishedFileId = pCallback.m_nPublishedFileId;
	}

	public static void OnRemoteStorageUnsubscribePublishedFileResult (RemoteStorageUnsubscribePublishedFileResult_t pCallback, bool bIOFailure)
	{
		Debug.Log("[" + 1315 + " - RemoteStorageUnsubscribePublishedFileResult] - " + pCallback.m_eResult + " -- " + pCallback.m_nPublishedFileId);
		m_PublishedFileId = pCallback.m_nPublishedFileId;
	}

    /// <summary>
    /// Copies only the top-level files of Folder into SCENARIOS_LOC/newName, creating that folder
    /// if it is missing. A file already present with identical bytes is skipped, and a different
    /// one is overwritten. Returns false, with nothing written, when the source is missing or the
    /// name is rejected.
    /// </summary>
    private static bool CopyDirectory(string Folder, string newName){
        DirectoryInfo dir = new DirectoryInfo(Folder);

        if (!dir.Exists){
            Debug.Log("Source directory does not exist or could not be found: "
                + Folder);
            return false;
        }

        if(!IsFolderName(newName)){
            Debug.Log("Invalid scenario folder name: " + newName);
            return false;
        }

        if(!Directory.Exists(GameHandler.SCENARIOS_LOC+newName)){
            Directory.CreateDirectory(GameHandler.SCENARIOS_LOC+newName);
        }

        FileInfo[] files = dir.GetFiles();
        foreach (FileInfo file in files){
            FileInfo checkFile = new FileInfo(GameHandler.SCENARIOS_LOC+newName+"/"+ file.Name);

            if(checkFile.Exists){
                if(FileEquals(file.FullName, checkFile.FullName)){
                    continue;
                }
                else{
                    file.CopyTo(GameHandler.SCENARIOS_LOC+newName+"/"+file.Name, true);
                    continue;   
                }
            }
            else{
                file.CopyTo(GameHandler.SCENARIOS_LOC+newName+"/"+file.Name, true);
            }
        }

        return true;
    }
    /// <summary>
    /// Accepts only a single plain name. Separators count as invalid file name characters, so "a/b"
    /// and "../x" fail, as do ".", "..", empty text and rooted paths. This keeps the destination a
    /// direct child of SCENARIOS_LOC.
    /// </summary>
    private static bool IsFolderName(string name){
        return !string.IsNullOrEmpty(name) && name != "." && name != ".."
            && name.IndexOfAny(Path.GetInvalidFileNameChars()) < 0
            && !Path.IsPathRooted(name);
    }
    /// <summary>
    /// Both files are read fully into memory. Different lengths return false at once, for example 3
    /// bytes against 4; otherwise the bytes are compared until the first mismatch.
    /// </summary>
    public static bool FileEquals(string path1, string path2)
    {
        byte[] file1 = File.ReadAllBytes(path1);
        byte[] file2 = File.ReadAllBytes(path2);
        if (file1.Length == file2.Length)
        {
            for (int i = 0; i < file1.Length; i++)
            {
                if (file1[i] != file2[i])
                {
                    return false;
                }
            }
            return true;
        }
        return false;
    }
    private static void CopyFile(string sourcePath, string targetPath, String newFileNameNoExt = "")
    {
        FileInfo oldFile = new FileInfo(sourcePath);
        // The default name drops the last four characters, which fits a three-letter extension:
        // "map.png" becomes "map", and the extension is then appended again.
        if(newFileNameNoExt == String.Empty){
            newFileNameNoExt = oldFile.Name.Substring(0, oldFile.Name.Length-4);
        }
        oldFile.CopyTo(targetPath + @"/" + newFileNameNoExt+oldFile.Extension , true);
    }

    //https://forum.unity.com/threads/copy-paste-files-to-directory.460863/
    private static string CopyFile_DontOverwrite(string sourcePath, string targetPath, String newFileName = "")
    {
        FileInfo oldFile = new FileInfo(sourcePath);
        if(newFileName == String.Empty){
            newFileName = oldFile.Name;
        }
        // Suffixes start at 2. If "map.png" exists, the copy becomes "map2.png", then "map3.png",
        // and so on. The result drops four characters, giving "map2".
        int tryNum = 2;
        while(new FileInfo(targetPath + @"/" + newFileName).Exists){
            newFileName = oldFile.Name.Substring(0, oldFile.Name.Length-4) + tryNum++ +oldFile.Extension;
        }
        oldFile.CopyTo(targetPath + @"/" + newFileName, true);
        return newFileName.Substring(0, newFileName.Length-4);
    }

    /// <summary>
    /// Returns true only when the "_"+id folder exists. Otherwise it returns false: if the item is
    /// already subscribed it is left to finish installing, and if not, a subscription is requested.
    /// </summary>
    public static bool Is_Downloaded(string workshopId){

        DirectoryInfo dirNew = new DirectoryInfo(GameHandler.SCENARIOS_LOC+"_"+workshopId);
        if(!dirNew.Exists){
            int amount = (int)SteamUGC.GetNumSubscribedItems();
            PublishedFileId_t[] PublishedFileID = new PublishedFileId_t[amount];
            SteamUGC.GetSubscribedItems(PublishedFileID, (uint)PublishedFileID.Length);

            foreach (PublishedFileId_t thePublishedFileID in PublishedFileID){
                if(workshopId == string.Empty + thePublishedFileID){
                    return false;
                }
            }

            // UInt64.Parse throws if workshopId is not a plain unsigned number.
            SteamAPICall_t hSteamAPICall2 = SteamUGC.SubscribeItem((PublishedFileId_t)(UInt64.Parse(workshopId)));
            OnRemoteStorageSubscribePublishedFileResultCallResult.Set(hSteamAPICall2);

            return false;
        }

        return true;
    }

    static MyUtils.DelVoid TryUploadSuccess;
    static MyUtils.DelVoid TryUploadFailure;
    static string workshopPackFolder;
	/// <summary>
	/// Only one upload can run at a time, because a second call overwrites the folder and the
	/// delegates that the pending callbacks read. A missing folder calls failure straight away and
	/// starts no Steam call.
	/// </summary>
	public static void Try_Upload_Workshop_Pack(string folder, MyUtils.DelVoid success, MyUtils.DelVoid failure){
        DirectoryInfo dirNew = new DirectoryInfo(GameHandler.SCENARIOS_LOC + folder);

        if(!dirNew.Exists){
            Debug.Log("Folder doesnt exist");
            failure();
            return;
        }

        workshopPackFolder = folder;

        TryUploadSuccess = success;
        TryUploadFailure = failure;

        //Begin upload of selected workshop pack
        SteamAPICall_t hSteamAPICall = SteamUGC.CreateItem((AppId_t)AppId, EWorkshopFileType.k_EWorkshopFileTypeCommunity);
        OnCreateItemResultCallResult.Set(hSteamAPICall);
	}
}
