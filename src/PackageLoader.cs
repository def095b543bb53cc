/*
 * Loads a package file into memory and exposes its version, title, summary and data pages.
 * LoadFile resolves the path, searching the configured directories for bare file names.
 * LoadContent then reads the text, recognizes one of two content kinds by marker strings, and
 * decrypts the text first when neither marker appears. One kind is parsed into pages from base64
 * elements and the other into pages rebuilt from hex record blocks; the pages are then sorted by
 * index. Each load starts with Reset, so a failed load leaves the loader empty.
 */
using System;
using System.IO;
using System.Xml;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Globalization;
using System.Reflection;
using System.Text;

public sealed partial class PackageLoader{
private Version formatVersion;
private Version baseVersion;
private int revision;
private string title;
private string summary;
private bool isEncrypted;
private bool isLoaded;
private ContentKind format;
private string filePath;
/// <summary>
/// Pages of the current load, cleared by Reset and ordered by ascending index after a successful
/// parse.
/// </summary>
private readonly System.Collections.Generic.List<PageEntry> pages=new System.Collections.Generic.List<PageEntry>();
/// <summary>
/// Searched in list order: LoadFile takes the first directory with a match, while
/// FindCandidateFiles collects matches from all of them.
/// </summary>
private readonly System.Collections.Generic.List<string> searchPaths=new System.Collections.Generic.List<string>();
public PackageLoader(){
// Default search order is a subfolder beside the executing assembly first, then a nested folder
// under the user's roaming application data.
string appDirectory=Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
string appData=Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
this.searchPaths.Add(Path.Combine(appDirectory,StringLookup.GetString(-766055314)));
this.searchPaths.Add(Path.Combine(appData,StringLookup.GetString(-766003793),StringLookup.GetString(-766055299)));
return;
}
/// <summary>
/// Uses only the given directories in the given order; null makes AddRange throw
/// ArgumentNullException.
/// </summary>
public PackageLoader(System.Collections.Generic.IEnumerable<string> paths){
this.searchPaths.AddRange(paths);
return;
}
public Version GetFormatVersion(){
return this.formatVersion;
}
private void SetFormatVersion(Version value){
this.formatVersion=value;
return;
}
public Version GetBaseVersion(){
return this.baseVersion;
}
private void SetBaseVersion(Version value){
this.baseVersion=value;
return;
}
public int GetRevision(){
return this.revision;
}
private void SetRevision(int value){
this.revision=value;
return;
}
public string GetTitle(){
return this.title;
}
private void SetTitle(string value){
this.title=value;
return;
}
public string GetSummary(){
return this.summary;
}
private void SetSummary(string value){
this.summary=value;
return;
}
public bool GetIsEncrypted(){
return this.isEncrypted;
}
private void SetIsEncrypted(bool value){
this.isEncrypted=value;
return;
}
public bool GetIsLoaded(){
return this.isLoaded;
}
private void SetIsLoaded(bool value){
this.isLoaded=value;
return;
}
public ContentKind GetFormat(){
return this.format;
}
private void SetFormat(ContentKind value){
this.format=value;
return;
}
/// <summary>
/// A read-only view over the live list, not a snapshot, so a later load changes what callers see.
/// </summary>
public IReadOnlyList<PageEntry> GetPages(){
return this.pages.AsReadOnly();
}
public int GetPageCount(){
return this.pages.Count;
}
public PageEntry GetFirstPage(){
if(this.pages.Count>0)return this.pages[0];
return null;
}
public PageEntry GetSecondPage(){
if(this.pages.Count>1)return this.pages[1];
return null;
}
public string GetFilePath(){
return this.filePath;
}
private void SetFilePath(string value){
this.filePath=value;
return;
}
/// <summary>
/// An existing path is used as given. Otherwise only a bare file name (not rooted, no separator) is
/// tried under each search path, and the first hit wins. The file path and loaded flag are set only
/// after LoadContent succeeds.
/// </summary>
public bool LoadFile(string path){
this.Reset();
if(String.IsNullOrEmpty(path)==true)return false;
string resolved=path;
if(File.Exists(resolved)==false){
if(Path.IsPathRooted(path)==false&&path.IndexOfAny(new char[]{Path.DirectorySeparatorChar,Path.AltDirectorySeparatorChar})== -1){
foreach(string directory in this.searchPaths){
string candidate=Path.Combine(directory,path);
if(File.Exists(candidate)==true){
resolved=candidate;
break;
}
}
}
if(File.Exists(resolved)==false)return false;
}
if(this.LoadContent(resolved)==false)return false;
this.SetFilePath(resolved);
this.SetIsLoaded(true);
return true;
}
/// <summary>
/// Only a strictly higher revision replaces the best, so on a tie the file found first wins. Files
/// reporting 0 are never chosen, and if every file does, the method returns false. The winning full
/// path is loaded through LoadFile.
/// </summary>
public bool LoadNewestMatch(string name){
this.Reset();
if(String.IsNullOrEmpty(name)==true)return false;
System.Collections.Generic.List<string> candidates=this.FindCandidateFiles(name);
if(candidates.Count==0)return false;
string best=null;
int bestRevision=0;
foreach(string candidate in candidates){
int candidateRevision=ReadRequiredRevision(candidate);
if(candidateRevision>bestRevision){
bestRevision=candidateRevision;
best=candidate;
}
}
if(bestRevision==0||best==null)return false;
return this.LoadFile(best);
}
public PageEntry FindPageByIndex(int index){
return System.Linq.Enumerable.FirstOrDefault(this.pages,page=>page.GetIndex()==index);
}
/// <summary>
/// New directories are tried after existing ones; empty strings and exact case-sensitive duplicates
/// are ignored.
/// </summary>
public void AddSearchPath(string path){
if(String.IsNullOrEmpty(path)==false&&this.searchPaths.Contains(path)==false){
this.searchPaths.Add(path);
}
return;
}
/// <summary>
/// Both public load methods call this first, so nothing from an earlier file survives a failed
/// load.
/// </summary>
private void Reset(){
this.SetFormatVersion(null);
this.SetBaseVersion(null);
this.SetRevision(0);
this.SetTitle(null);
this.SetSummary(null);
this.SetIsEncrypted(false);
this.SetIsLoaded(false);
this.SetFormat(default(ContentKind));
this.SetFilePath(null);
this.pages.Clear();
return;
}
private System.Collections.Generic.List<string> FindCandidateFiles(string name){
System.Collections.Generic.List<string> result=new System.Collections.Generic.List<string>();
// The name plus a looked-up suffix is a Directory.GetFiles search pattern, so wildcards in the
// name are honored.
string pattern=name+StringLookup.GetString(-766055412);
foreach(string directory in this.searchPaths){
// An exception from GetFiles drops only that directory; same-named files from several directories
// are all kept.
if(Directory.Exists(directory)==false)continue;
try{
result.AddRange(Directory.GetFiles(directory,pattern));
}catch{
}
}
return result;
}
/// <summary>
/// Returns the integer text of the first element matching a looked-up name (case ignored). Returns
/// 0 when the file is unreadable, of no known kind, lacks the element or holds non-numeric text.
/// </summary>
private static int ReadRequiredRevision(string path){
try{
ContentKind kind;
string content=ReadContent(path,out kind);
if(content==null)return 0;
System.IO.StringReader textReader=new System.IO.StringReader(content);
try{
System.Xml.XmlTextReader reader=new System.Xml.XmlTextReader(textReader);
reader.XmlResolver=null;
try{
while(reader.Read()==true){
if(reader.NodeType==XmlNodeType.Element&&reader.Name.Equals(StringLookup.GetString(-766055395),StringComparison.OrdinalIgnoreCase)==true){
return Convert.ToInt32(reader.ReadElementString());
}
}
}
finally{
((IDisposable)reader).Dispose();
}
}
finally{
((IDisposable)textReader).Dispose();
}
}catch{
}
return 0;
}
/// <summary>
/// Checks the raw text for the first marker, then the second; only if neither is present does it
/// decrypt and check again in the same order. Returns null when no marker is found, and read errors
/// propagate.
/// </summary>
private static string ReadContent(string path,out ContentKind kind){
kind=default(ContentKind);
string content=System.IO.File.ReadAllText(path);
if(content.Contains(StringLookup.GetString(-766055383))==true){
kind=ContentKind.PCMScanner;
return content;
}
if(content.Contains(StringLookup.GetString(-766055369))==true){
kind=ContentKind.FenleLin;
return content;
}
content=Decrypt(content,StringLookup.GetString(-766055213));
if(content!=null&&content.Contains(StringLookup.GetString(-766055383))==true){
kind=ContentKind.PCMScanner;
return content;
}
if(content?.Contains(StringLookup.GetString(-766055369))==true){
kind=ContentKind.FenleLin;
return content;
}
return null;
}
/// <summary>
/// A null decryption result or no marker leaves the kind at its default and the load fails. Any
/// exception, including XML errors from the parsers, becomes false.
/// </summary>
private bool LoadContent(string path){
try{
string content=System.IO.File.ReadAllText(path);
bool encrypted=false;
ContentKind kind=default(ContentKind);
if(content.Contains(StringLookup.GetString(-766055383))==true){
kind=ContentKind.PCMScanner;
encrypted=true;
}else if(content.Contains(StringLookup.GetString(-766055369))==true){
kind=ContentKind.FenleLin;
}else{
content=Decrypt(content,StringLookup.GetString(-766055213));
if(content?.Contains(StringLookup.GetString(-766055383))==true){
kind=ContentKind.PCMScanner;
encrypted=true;
}else if(content?.Contains(StringLookup.GetString(-766055369))==true){
kind=ContentKind.FenleLin;
encrypted=true;
}
}
if(kind==default(ContentKind)||content==null)return false;
this.SetIsEncrypted(encrypted);
this.SetFormat(kind);
bool parsed=kind==ContentKind.PCMScanner?this.ParseEmbeddedPackage(content):this.ParseHexPackage(content);
if(parsed==true){
// Sorting makes GetFirstPage and GetSecondPage return the lowest-numbered pages whatever their
// order in the file.
this.pages.Sort(delegate(PageEntry left,PageEntry right){
return left.GetIndex().CompareTo(right.GetIndex());
});
}
return parsed;
}catch{
return false;
}
}
/// <summary>
/// Starts from looked-up defaults, so a missing header element keeps its default, and matches
/// lower-cased element names. Failed blocks are skipped without using an index: with three blocks
/// where the second is bad, the pages get indexes 1 and 2.
/// </summary>
private bool ParseHexPackage(string content){
string baseText=StringLookup.GetString(-766084774);
string revisionText=StringLookup.GetString(-766023756);
string titleText=StringLookup.GetString(-766055182);
string summaryText=System.String.Empty;
System.Collections.Generic.List<string> blocks=new System.Collections.Generic.List<string>();
System.IO.StringReader textReader=new System.IO.StringReader(content);
try{
System.Xml.XmlTextReader reader=new System.Xml.XmlTextReader(textReader);
reader.XmlResolver=null;
try{
while(reader.Read()==true){
if(reader.NodeType!=XmlNodeType.Element)continue;
string name=reader.Name.ToLowerInvariant();
if(name==StringLookup.GetString(-766055284)){
revisionText=reader.ReadElementString();
}else if(name==StringLookup.GetString(-766083506)){
baseText=reader.ReadElementString();
}else if(name==StringLookup.GetString(-766055272)){
summaryText=reader.ReadElementString();
}else if(name==StringLookup.GetString(-766055274)){
titleText=reader.ReadElementString();
}else if(name==StringLookup.GetString(-766055259)||name==StringLookup.GetString(-766055096)){
string block=reader.ReadElementString();
if(System.String.IsNullOrWhiteSpace(block)==false)blocks.Add(block);
}
}
}
finally{
((IDisposable)reader).Dispose();
}
}
finally{
((IDisposable)textReader).Dispose();
}
this.SetVersion(baseText,revisionText);
this.SetTitle(titleText);
this.SetSummary(summaryText?.Trim()??string.Empty);
int index=1;
foreach(string block in blocks){
PageEntry page;
if(this.TryParseHexRecords(block,out page)==false)continue;
page.SetIndex(index++);
page.SetIsEmbedded(false);
this.pages.Add(page);
}
return this.pages.Count>0;
}
/// <summary>
/// Decodes one block of record lines into a single contiguous image. Each line carries a count at
/// 1, an address at 3, a type at 7, data from 9 and a final checksum. Lines shorter than 11 or
/// lacking the looked-up start marker are ignored. A checksum mismatch, unknown type, out-of-buffer
/// data or parse error rejects the whole block.
/// </summary>
private bool TryParseHexRecords(string text,out PageEntry page){
page=null;
if(string.IsNullOrWhiteSpace(text)==true)return false;
try{
// Data is placed relative to the first data record's address, so a block may span at most 1048576
// bytes from there.
byte[] buffer=new byte[1048576];
int upperAddress=0;
int startAddress=0;
int endAddress=0;
bool first=true;
System.IO.StringReader reader=new System.IO.StringReader(text);
try{
string line;
while((line=reader.ReadLine())!=null){
if(line.Length<11||line.StartsWith(StringLookup.GetString(-766035221))==false)continue;
int count=ParseHexByte(line,1);
int address=ParseHexWord(line,3);
int recordType=ParseHexByte(line,7);
int checksum=ParseHexByte(line,line.Length-2);
// The checksum is the two's complement of the byte sum. For example, count 02, address 1000, type
// 00 and data AB CD sum to 0x18A, truncated to 0x8A, and 256 - 0x8A = 0x76 must equal the last
// byte.
byte sum=(byte)(count+(address>>8)+(address&0xff)+recordType);
byte[] data=new byte[count];
for(int i=0;i<count;i=i+1){
data[i]=(byte)ParseHexByte(line,9+(i*2));
sum=(byte)(sum+data[i]);
}
sum=(byte)(256-sum);
if(checksum!=sum)return false;
switch(recordType){
// Types 1 and 5 are accepted and ignored; reading continues with later lines.
case 1:
break;
case 5:
break;
// The first data record fixes startAddress, and a later record below it gives a negative offset
// and fails. Gaps stay zero. For example, base 0x10000 with 16-byte records at 0x0000 and 0x0100
// gives a 0x110-byte image.
case 0:
if(first==true){
first=false;
startAddress=upperAddress+address;
}
int bufferOffset=upperAddress+address-startAddress;
if(bufferOffset<0||bufferOffset+count>1048576)return false;
Array.Copy(data,0,buffer,bufferOffset,count);
int recordEnd=upperAddress+address+count;
if(recordEnd>endAddress)endAddress=recordEnd;
break;
case 4:
// Type 4 sets the upper 16 address bits: data 00 01 makes the base 0x10000.
if(count>=2)upperAddress=((data[0]<<8)|data[1])<<16;
break;
default:
return false;
}
}
}
finally{
((IDisposable)reader).Dispose();
}
int length=endAddress-startAddress;
// A block without data records yields length 0 and fails.
if(length<=0)return false;
byte[] image=new byte[length];
Array.Copy(buffer,0,image,0,length);
PageEntry entry=new PageEntry();
entry.SetData(image);
entry.SetSize((uint)length);
entry.SetAddress((uint)startAddress);
// For these pages the offset field holds the value returned by Crc32.Compute over the image.
entry.SetOffset(Crc32.Compute(image,length));
page=entry;
return true;
}catch{
return false;
}
}
/// <summary>
/// Each page element is read in place, and its index comes from an attribute rather than document
/// order. Returns true only if at least one page was kept.
/// </summary>
private bool ParseEmbeddedPackage(string content){
string baseText=StringLookup.GetString(-766084774);
string revisionText=StringLookup.GetString(-766023756);
string titleText=StringLookup.GetString(-766055076);
string summaryText=System.String.Empty;
System.IO.StringReader textReader=new System.IO.StringReader(content);
try{
System.Xml.XmlTextReader reader=new System.Xml.XmlTextReader(textReader);
reader.XmlResolver=null;
try{
while(reader.Read()==true){
if(reader.NodeType!=XmlNodeType.Element)continue;
string name=reader.Name.ToLowerInvariant();
if(name==StringLookup.GetString(-766055284)){
revisionText=reader.ReadElementString();
}else if(name==StringLookup.GetString(-766083506)){
baseText=reader.ReadElementString();
}else if(name==StringLookup.GetString(-766055272)){
summaryText=reader.ReadElementString();
}else if(name==StringLookup.GetString(-766055274)){
titleText=reader.ReadElementString();
}else if(name==StringLookup.GetString(-766055259)){
PageEntry page;
if(this.TryReadEmbeddedPage(reader,out page)==true)this.pages.Add(page);
}
}
}
finally{
((IDisposable)reader).Dispose();
}
}
finally{
((IDisposable)textReader).Dispose();
}
this.SetVersion(baseText,revisionText);
this.SetTitle(titleText);
this.SetSummary(summaryText?.Trim()??string.Empty);
return this.pages.Count>0;
}
/// <summary>
/// Attributes are read before ReadElementString, which moves the reader past the element. Missing
/// attributes give index 1 and zero address, offset and size, and an index outside 1 to 16 rejects
/// the page. Three looked-up substrings are removed before base64 decoding, and a size of 0 becomes
/// the decoded length.
/// </summary>
private bool TryReadEmbeddedPage(System.Xml.XmlTextReader reader,out PageEntry page){
page=null;
try{
string indexText=reader.GetAttribute(StringLookup.GetString(-766055061));
string sizeText=reader.GetAttribute(StringLookup.GetString(-766096190));
string offsetText=reader.GetAttribute(StringLookup.GetString(-766055066));
string addressText=reader.GetAttribute(StringLookup.GetString(-766055051));
int index=1;
if(string.IsNullOrEmpty(indexText)==false){
index=(int)ParseNumber(indexText);
if(index<1||index>16)return false;
}
uint address=0u;
if(string.IsNullOrEmpty(addressText)==false)address=(uint)ParseNumber(addressText);
uint offset=0u;
if(string.IsNullOrEmpty(offsetText)==false)offset=(uint)ParseNumber(offsetText);
uint size=0u;
if(string.IsNullOrEmpty(sizeText)==false)size=(uint)ParseNumber(sizeText);
string encoded=reader.ReadElementString();
if(string.IsNullOrWhiteSpace(encoded)==true)return false;
encoded=encoded.Replace(StringLookup.GetString(-766035259),string.Empty).Replace(StringLookup.GetString(-766035404),string.Empty).Replace(StringLookup.GetString(-766034436),string.Empty).Trim();
byte[] data=Convert.FromBase64String(encoded);
if(size==0u)size=(uint)data.Length;
PageEntry entry=new PageEntry();
entry.SetData(data);
entry.SetSize(size);
entry.SetOffset(offset);
entry.SetAddress(address);
entry.SetIndex(index);
entry.SetIsEmbedded(true);
page=entry;
return true;
}catch{
return false;
}
}
/// <summary>
/// The revision defaults to 0 when not an integer and is kept even if the Version objects fail. The
/// format version joins the base, a looked-up separator and the revision; if either constructor
/// throws, both fall back to looked-up versions.
/// </summary>
private void SetVersion(string baseText,string revisionText){
int parsedRevision;
if(int.TryParse(revisionText,out parsedRevision)!=true)parsedRevision=0;
this.SetRevision(parsedRevision);
try{
this.SetFormatVersion(new Version(string.Concat(baseText,StringLookup.GetString(-766025016),revisionText)));
this.SetBaseVersion(new Version(baseText));
}catch{
this.SetFormatVersion(StringLookup.GetVersion(-766055163));
this.SetBaseVersion(StringLookup.GetVersion(-766084774));
}
return;
}
/// <summary>
/// Text starting with a looked-up two-character prefix (case ignored) is read as hex after dropping
/// it, otherwise as decimal; invalid text throws.
/// </summary>
private static long ParseNumber(string text){
if(String.IsNullOrWhiteSpace(text)==true)return 0;
text=text.Trim();
if(text.StartsWith(StringLookup.GetString(-766055151),StringComparison.OrdinalIgnoreCase)==true){
return long.Parse(text.Substring(2),NumberStyles.HexNumber);
}
return long.Parse(text);
}
/// <summary>
/// A short line or non-hex characters throw, which TryParseHexRecords turns into false.
/// </summary>
private static int ParseHexByte(string text,int position){
return int.Parse(text.Substring(position,2),NumberStyles.HexNumber);
}
private static int ParseHexWord(string text,int position){
return int.Parse(text.Substring(position,4),NumberStyles.HexNumber);
}
/// <summary>
/// The base64 payload's first AES block is the IV and the rest is ciphertext, decrypted with the
/// Aes defaults (CBC, PKCS7). The key is the UTF-8 bytes of keyText and must be 16, 24 or 32 bytes.
/// For a 48-byte payload, bytes 0 to 15 form the IV. One block or less, bad base64 or a failed
/// decryption returns null.
/// </summary>
private static string Decrypt(string text,string keyText){
try{
System.Security.Cryptography.Aes aes=null;
try{
byte[] key=System.Text.Encoding.UTF8.GetBytes(keyText);
byte[] payload=System.Convert.FromBase64String(text);
aes=System.Security.Cryptography.Aes.Create();
aes.Key=key;
int blockBytes=aes.BlockSize/8;
if(payload.Length<=blockBytes)return null;
byte[] iv=new byte[blockBytes];
System.Array.Copy(payload,0,iv,0,blockBytes);
aes.IV=iv;
byte[] cipher=new byte[payload.Length-blockBytes];
System.Array.Copy(payload,blockBytes,cipher,0,cipher.Length);
System.IO.MemoryStream memory=new System.IO.MemoryStream(cipher);
try{
System.Security.Cryptography.CryptoStream crypto=new System.Security.Cryptography.CryptoStream(memory,aes.CreateDecryptor(),System.Security.Cryptography.CryptoStreamMode.Read);
try{
System.IO.StreamReader reader=new System.IO.StreamReader(crypto);
try{
return reader.ReadToEnd();
}
finally{
((IDisposable)reader).Dispose();
}
}
finally{
((IDisposable)crypto).Dispose();
}
}
finally{
((IDisposable)memory).Dispose();
}
}
finally{
if(aes!=null)((IDisposable)aes).Dispose();
}
}catch{
return null;
}
}
/// <summary>
/// Setters are internal, so only this assembly changes a page; GetData returns the stored array
/// itself.
/// </summary>
public sealed class PageEntry{
private byte[] data;
private uint size;
private uint offset;
private uint address;
private int index;
private bool isEmbedded;
public byte[] GetData(){
return this.data;
}
internal void SetData(byte[] value){
this.data=value;
return;
}
public uint GetSize(){
return this.size;
}
internal void SetSize(uint value){
this.size=value;
return;
}
public uint GetOffset(){
return this.offset;
}
internal void SetOffset(uint value){
this.offset=value;
return;
}
public uint GetAddress(){
return this.address;
}
internal void SetAddress(uint value){
this.address=value;
return;
}
public int GetIndex(){
return this.index;
}
internal void SetIndex(int value){
this.index=value;
return;
}
public bool GetIsEmbedded(){
return this.isEmbedded;
}
internal void SetIsEmbedded(bool value){
this.isEmbedded=value;
return;
}
}
}
/// <summary>
/// Carries the failing line and column with an error code; the Source field hides Exception's
/// inherited Source property.
/// </summary>
internal sealed class ParseException: Exception{
public int Line;
public int Column;
public ErrorCode Source;
public ParseException(ErrorCode source,string message,int line,int column):base(message){
this.Source=source;
this.Line=line;
this.Column=column;
return;
}
}
