/*
 * Keeps XMPP contacts' avatar images in a disk cache under the user's roaming application-data
 * folder. An in-memory AvatarCollection maps each contact's bare address to a hash, and that hash
 * names an image file in the Avatars directory. The index is read from Avatars.json when the
 * manager is built and written back only when Save is called. FindCached reads only from disk.
 * Find checks the stored hash against the one supplied, drops a stale entry, then fetches the
 * vCard photo, hashes it if needed, records it and writes the image file. Images are decoded fully
 * into memory so that no file stays open after a call.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Threading.Tasks;
using System.Web.UI;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using ESRI.ArcGIS.AppCore.Infrastructure.Common;
using Matrix;
using Matrix.Xmpp.Client;

namespace ESRI.ArcGIS.AppCore.Widgets.Widgets.Chat
{
      internal class AvatarManager
      {
            public AvatarManager()
            {
                  // Starts with an empty list so lookups still work when no index file exists;
                  // Load may then replace it with the stored collection.
                  Avatars = new AvatarCollection { Avatars = new List<Avatar>() };
                  Load();
            }

            public AvatarCollection Avatars { get; private set; }

            /// <summary>
            /// Looks only at the first entry whose contact equals the bare address and never
            /// contacts the server; returns null when there is no entry, the hash gives no usable
            /// path, or the file is gone.
            /// </summary>
            public ImageSource FindCached(Jid user)
            {
                  foreach (var item in Avatars.Avatars)
                  {
                        if (item.Contact == user.Bare)
                        {
                              return LoadImage(item.Hash);
                        }
                  }

                  return null;
            }

            /// <summary>
            /// A null inHash means any cached image is accepted, and a fetched photo is then hashed
            /// here. Example: stored "AB12" and inHash "ab12" match case-insensitively, so the
            /// cached image is returned; inHash "CD34" makes the entry stale and the vCard is
            /// fetched.
            /// </summary>
            public async Task<ImageSource> Find(XmppClient xmppClient, Jid user, String inHash)
            {
                  Avatar oldAvatar = null;

                  foreach (var item in Avatars.Avatars)
                  {
                        if (item.Contact == user.Bare)
                        {
                              if (inHash == null || String.Compare(item.Hash, inHash, true) == 0)
                              {
                                    return LoadImage(item.Hash);
                              }
                              else
                              {
                                    // Only the first entry for the contact is considered; it is
                                    // removed below.
                                    oldAvatar = item;
                                    break;
                              }
                        }
                  }

                  if (oldAvatar != null)
                  {
                        Avatars.Avatars.Remove(oldAvatar);

                        // Image files are shared by hash, so a file is deleted only when no
                        // remaining entry refers to the same hash.
                        bool remove = true;

                        foreach (var item in Avatars.Avatars)
                        {
                              if (item.Hash == oldAvatar.Hash)
                              {
                                    remove = false;
                                    break;
                              }
                        }

                        if (remove)
                        {
                              RemoveImage(oldAvatar.Hash);
                        }
                  }

                  // Reached whenever no entry matched, whether the contact was unknown or its hash
                  // changed.
                  var vcard = await xmppClient.GetVcard(user);

                  if (vcard != null && vcard.Photo != null)
                  {
                        if (inHash == null)
                        {
                              // SHA-1 of the photo bytes is formatted by BitConverter as
                              // dash-separated uppercase hex, e.g. "0A-FF-…"; removing the dashes
                              // gives a 40-character name like "0AFF…".
                              using (var stream = new MemoryStream(vcard.Photo.Binval))
                              {
                                    var sha = SHA1.Create();
                                    string shaHash = BitConverter.ToString(sha.ComputeHash(vcard.Photo.Binval));
                                    inHash = shaHash.Replace("-", "");
                              }
                        }
                        // The entry is added in memory only; Avatars.json changes only on the next
                        // Save.
                        Avatars.Avatars.Add(new Avatar { Contact = user.Bare, Hash = inHash });
                        return SaveImage(inHash, vcard.Photo.Binval);
                  }

                  // Reached when the vCard or its photo is missing; any stale entry removed above
                  // stays removed.
                  return null;
            }

            public static String CacheFolder
            {
                  get
                  {
                        // Resolves to a fixed subfolder of the roaming application-data folder,
                        // which holds both the index file and the Avatars directory.
                        string folder = System.Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
                        return folder + Path.DirectorySeparatorChar + "Esri" + Path.DirectorySeparatorChar + "OperationsDashboard";
                  }
            }

            public static String AvatarsFile
            {
                  get
                  {
                        return CacheFolder + Path.DirectorySeparatorChar + "Avatars.json";
                  }
            }

            public static String AvatarsDirectory
            {
                  get
                  {
                        return CacheFolder + Path.DirectorySeparatorChar + "Avatars";
                  }
            }

            /// <summary>
            /// Leaves the empty collection in place when the folder or the file is missing; a parse
            /// failure propagates out of the constructor.
            /// </summary>
            private void Load()
            {
                  if (!Directory.Exists(CacheFolder))
                  {
                        return;
                  }

                  if (!File.Exists(AvatarsFile))
                  {
                        return;
                  }

                  string json = File.ReadAllText(AvatarsFile, System.Text.Encoding.UTF8);
                  Avatars = WebUtil.ReadObject<AvatarCollection>(json);
            }

            public void Save()
            {
                  if (!Directory.Exists(CacheFolder))
                  {
                        Directory.CreateDirectory(CacheFolder);
                  }

                  // Writes the whole index, replacing any earlier file; Load reads it back as
                  // UTF-8.
                  File.WriteAllText(AvatarsFile, WebUtil.SaveObject<AvatarCollection>(Avatars));
            }

            /// <summary>
            /// Returns null for a hash containing any character that is invalid in a file name, so
            /// the result always names a file directly inside Avatars. A null hash is not rejected
            /// and gives a file named ".avatar".
            /// </summary>
            private static string GetImagePath(string hash)
            {
                  if (hash != null && hash.IndexOfAny(Path.GetInvalidFileNameChars()) >= 0)
                  {
                        return null;
                  }

                  return AvatarsDirectory + Path.DirectorySeparatorChar + hash + ".avatar";
            }

            private ImageSource LoadImage(String hash)
            {
                  string filepath = GetImagePath(hash);

                  if (filepath == null || !File.Exists(filepath))
                  {
                        return null;
                  }

                  // Reads the whole file first and decodes from a memory copy. OnLoad decodes at
                  // once, so both streams can be disposed before the first frame is returned.
                  using (var fs = new FileStream(filepath, FileMode.Open))
                  {
                        var data = new byte[fs.Length];
                        fs.Read(data, 0, data.Length);

                        using (var ms = new MemoryStream(data))
                        {
                              var decoder = BitmapDecoder.Create(ms, BitmapCreateOptions.PreservePixelFormat, BitmapCacheOption.OnLoad);
                              return decoder.Frames[0];
                        }
                  }
            }

            private ImageSource SaveImage(string hash, byte[] avatarData)
            {
                  string filepath = GetImagePath(hash);

                  if (!Directory.Exists(CacheFolder))
                  {
                        Directory.CreateDirectory(CacheFolder);
                  }

                  if (!Directory.Exists(AvatarsDirectory))
                  {
                        Directory.CreateDirectory(AvatarsDirectory);
                  }

                  // An existing file for the hash is kept as is. With a null path nothing is
                  // written, but the image is still decoded and returned.
                  if (filepath != null && !File.Exists(filepath))
                  {
                        using (var fs = new FileStream(filepath, FileMode.CreateNew))
                        {
                              fs.Write(avatarData, 0, avatarData.Length);
                        }
                  }

                  using (var ms = new MemoryStream(avatarData))
                  {
                        var decoder = BitmapDecoder.Create(ms, BitmapCreateOptions.PreservePixelFormat, BitmapCacheOption.OnLoad);
                        return decoder.Frames[0];
                  }
            }

            private void RemoveImage(string hash)
            {
                  // A null path means the hash was rejected, and nothing is deleted.
                  string filepath = GetImagePath(hash);
                  if (filepath == null)
                  {
                        return;
                  }
                  File.Delete(filepath);
            }
      }
}
