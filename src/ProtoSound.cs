using System.Collections.Generic;
using ProtoBuf;

//it is important that the IDs in the contract doesnt update too much. 
//if you add new members always make them optional and add them at the end.

//before changing anything read this article
//https://developers.google.com/protocol-buffers/docs/proto
//https://developers.google.com/protocol-buffers/docs/proto3


[ProtoContract]
[ProtoSoundValidator]
public class ProtoSound : ProtoData
{//ASSETS:: any references to assets need an  // [ReferenceValidator(typeof(AssetRegistry)] 

    //List of sound files that relates to this proto ID
    [ProtoMember(2, IsRequired = false)]
    [SoundListValidator]
    public string[] soundFiles { get; set; }

    //is the audio looped?
    [ProtoMember(3, IsRequired = false)]
    public bool loop { get; set; }

    //volume of the audio clip
    [ProtoMember(4, IsRequired = false)]
    public float volume { get; set; }

    //the SoundGroup this sound belongs to
    [ProtoMember(5, IsRequired = false)]
    public ProtoSoundGroup group { get; set; }

    //forceStinger to always play
    [ProtoMember(6, IsRequired = false)]
    public bool forceStinger { get; set; }

    //Is the sound a 3D?
    [ProtoMember(7, IsRequired = false)]
    public bool is3D { get; set; }

    //How many duplicate sounds can play at once?
    // -1 for no override
    // 0 to disable duplicates
    // > 0 for manually tweaked values.
    [ProtoMember(8, IsRequired = true)]
    [System.ComponentModel.DefaultValue(0)]
    public int overrideMaxDuplicates;

    //Using the duplicate override above, should duplicate sounds overlap a certain number of frames?
    //Defaults to false.  If set to true, uses the value from Constants(.overlapSoundFrames3) to overlap duplicate sounds in an attempt to thin out similar sounds
    //For example, when buying items on the farm.  Some sounds only have a few frames of difference.
    [ProtoMember(9, IsRequired = false)]
    public bool overrideDuplicateOverlapFrames { get; set; }

    //causes a 0.1s mute to prevent bad sound issues duting game load.
    [ProtoMember(10, IsRequired = false)]
    public bool muteDuringGameLoad { get; set; }
}
