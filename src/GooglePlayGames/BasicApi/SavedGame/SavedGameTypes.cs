/*
 * Contract for saved-game files, opened by name with conflicts settled either by a fixed strategy
 * or by a caller's callback. Reading, committing and deleting take a metadata object, such as the
 * one an open hands to its callback. Every asynchronous result arrives through a callback carrying
 * a status enum. On a manual conflict the callback receives both versions' metadata and data, and
 * settles the conflict by passing one metadata to the resolver it was given.
 */
using System;
using System.Collections.Generic;

namespace GooglePlayGames.BasicApi.SavedGame
{
    public delegate void ConflictCallback(IConflictResolver resolver, ISavedGameMetadata original, byte[] originalData, ISavedGameMetadata unmerged, byte[] unmergedData);

    /// <summary>
    /// UseLongestPlaytime is the zero value, so a default strategy holds it.
    /// </summary>
    public enum ConflictResolutionStrategy
    {
        UseLongestPlaytime = 0,
        UseOriginal = 1,
        UseUnmerged = 2,
    }

    public interface IConflictResolver
    {
        void ChooseMetadata(ISavedGameMetadata chosenMetadata);
    }

    public interface ISavedGameClient
    {
        void OpenWithAutomaticConflictResolution(string filename, DataSource source, ConflictResolutionStrategy resolutionStrategy, Action<SavedGameRequestStatus, ISavedGameMetadata> callback);

        void OpenWithManualConflictResolution(string filename, DataSource source, bool prefetchDataOnConflict, ConflictCallback conflictCallback, Action<SavedGameRequestStatus, ISavedGameMetadata> completedCallback);

        void ReadBinaryData(ISavedGameMetadata metadata, Action<SavedGameRequestStatus, byte[]> completedCallback);

        /// <summary>
        /// The display limit is unsigned, so a negative count cannot be passed.
        /// </summary>
        void ShowSelectSavedGameUI(string uiTitle, uint maxDisplayedSavedGames, bool showCreateSaveUI, bool showDeleteSaveUI, Action<SelectUIStatus, ISavedGameMetadata> callback);

        void CommitUpdate(ISavedGameMetadata metadata, SavedGameMetadataUpdate updateForMetadata, byte[] updatedBinaryData, Action<SavedGameRequestStatus, ISavedGameMetadata> callback);

        void FetchAllSavedGames(DataSource source, Action<SavedGameRequestStatus, List<ISavedGameMetadata>> callback);

        void Delete(ISavedGameMetadata metadata);
    }

    public interface ISavedGameMetadata
    {
        bool IsOpen { get; }

        string Filename { get; }

        string Description { get; }

        string CoverImageURL { get; }

        TimeSpan TotalTimePlayed { get; }

        DateTime LastModifiedTimestamp { get; }
    }

    /// <summary>
    /// Success is the only positive code; every failure is negative.
    /// </summary>
    public enum SavedGameRequestStatus
    {
        Success = 1,
        TimeoutError = -1,
        InternalError = -2,
        AuthenticationError = -3,
        BadInputError = -4,
    }

    /// <summary>
    /// Both user outcomes are positive and errors negative; BadInputError and AuthenticationError
    /// reuse the codes of SavedGameRequestStatus, but timeout and internal error swap them, -1 and
    /// -2, so map between the two enums by name, not by cast.
    /// </summary>
    public enum SelectUIStatus
    {
        SavedGameSelected = 1,
        UserClosedUI = 2,
        InternalError = -1,
        TimeoutError = -2,
        AuthenticationError = -3,
        BadInputError = -4,
    }
}
